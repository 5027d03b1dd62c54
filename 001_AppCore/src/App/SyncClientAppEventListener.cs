using System.Runtime.InteropServices;
using Common.Logging;

namespace App.Core.App;

/// <summary>
/// Subscribes the product's event listener, and closes the app cleanly when the system asks the
/// process to end (SIGTERM, SIGINT, SIGHUP; on Windows the console's close and Ctrl+C).
/// </summary>
public class SyncClientAppEventListener : ISyncClientAppEventListener
{
    private static readonly PosixSignal[] EndSignals = [PosixSignal.SIGTERM, PosixSignal.SIGINT, PosixSignal.SIGHUP];

    private readonly IEventListener _eventListener;
    private readonly IAppHelperService _appHelperService;
    private readonly ILogger _logger;
    private readonly List<PosixSignalRegistration> _signalRegistrations = new();

    public SyncClientAppEventListener(IEventListener eventListener, IAppHelperService appHelperService, ILogger logger)
    {
        _eventListener = eventListener;
        _appHelperService = appHelperService;
        _logger = logger;
    }

    public void SubscribeToEvents()
    {
        _eventListener.SubscribeToEvents();
        foreach (var signal in EndSignals)
        {
            _signalRegistrations.Add(PosixSignalRegistration.Create(signal, OnEndSignal));
        }
    }

    public void UnsubscribeFromEvents()
    {
        _signalRegistrations.ForEach(registration => registration.Dispose());
        _signalRegistrations.Clear();
        _eventListener.UnsubscribeFromEvents();
    }

    private void OnEndSignal(PosixSignalContext context)
    {
        // The default would end the process at once; the app ends through its own teardown instead.
        context.Cancel = true;
        _logger.Info($"{context.Signal} received, closing the app");
        _appHelperService.CloseApp();
    }
}

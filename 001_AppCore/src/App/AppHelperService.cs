using App.Core.Services;
using Common.Logging;
using Windows.Common.Adapter;

namespace App.Core.App;

public class AppHelperService : IAppHelperService
{
    private readonly IApplication _application;
    private readonly ILogger _logger;
    // Lazy, because the session itself depends on services that depend on this one.
    private readonly Lazy<ISession> _session;

    public AppHelperService(IApplication application, ILogger logger, Lazy<ISession> session)
    {
        _application = application;
        _logger = logger;
        _session = session;
    }

    public void CloseApp()
    {
        _logger.Info("Close app");
        TearDownSession();
        _application.Exit();
    }

    public void RestartApp()
    {
        _logger.Info("Restart app");
        _application.Restart();
    }

    public void RestartAppCleaned()
    {
        _logger.Info("Restart app cleaned");
        TearDownSession();
        _application.Restart();
    }

    /// <summary>
    /// A failing teardown is logged and does not keep the app from ending.
    /// </summary>
    private void TearDownSession()
    {
        try
        {
            _session.Value.Uninitialize(false);
        }
        catch (Exception exception)
        {
            _logger.Error("Session teardown failed", exception);
        }
    }
}

/*
 * Runs reconnection checks on background tasks started through ITask and reports each outcome by
 * raising OnReconnectionSucceeded or OnReconnectionFailed. AttemptToReconnect asks the WebSocket
 * supervisor once whether the API is available, while TryReadTestWebsite polls a test website
 * through the default web proxy. Cancel stops whichever attempt has a token source stored, and
 * ReconnectionFinished is cleared when an attempt starts and set after a failure is reported.
 */
using Common.Adapter;
using Common.Adapter.WebRequest;
using Core.Services;
using Common.Logging;
using System;

namespace Sync.SyncEngine;

public class Reconnection : IReconnection
{
    private readonly ICancellationTokenSourceFactory _cancellationTokenSourceFactory;
    private readonly IInternetConnectionService _internetConnectionService;
    private readonly ILogger _logger;
    private readonly ITask _taskFactory;
    private readonly IWebRequest _webRequestAdapter;
    private readonly IWebSocketConnectionSupervisor _webSocketConnectionSupervisor;
    /// <summary>
    /// Holds the source while TryToReconnect awaits the API check; it is cleared in the finally
    /// block.
    /// </summary>
    private ICancellationTokenSource _reconnectCancellationTokenSource;
    /// <summary>
    /// Set when the test-site polling starts and cleared after the loop ends.
    /// </summary>
    private ICancellationTokenSource _testWebsiteCancellationTokenSource;

    public Reconnection(IWebSocketConnectionSupervisor webSocketConnectionSupervisor, ILogger logger, ICancellationTokenSourceFactory cancellationTokenSourceFactory, ITask taskFactory, IInternetConnectionService internetConnectionService, IWebRequest webRequestAdapter)
    {
        _webSocketConnectionSupervisor = webSocketConnectionSupervisor;
        _logger = logger;
        _cancellationTokenSourceFactory = cancellationTokenSourceFactory;
        _taskFactory = taskFactory;
        _internetConnectionService = internetConnectionService;
        _webRequestAdapter = webRequestAdapter;
    }

    public event ReconnectionFailedHandler OnReconnectionFailed;
    public event ReconnectionSucceededHandler OnReconnectionSucceeded;

    public bool ReconnectionFinished { get; private set; }

    public void AttemptToReconnect()
    {
        _taskFactory.Run(TryToReconnect);
    }

    public void TryReadTestWebsite()
    {
        _taskFactory.Run(TryReadTestWebsiteInternal);
    }

    public void Cancel()
    {
        try
        {
            // The using blocks dispose these sources before the fields are cleared, so a Cancel in
            // that gap can reach a disposed source; the ObjectDisposedException it throws is
            // swallowed.
            _reconnectCancellationTokenSource?.Cancel();

            _testWebsiteCancellationTokenSource?.Cancel();
        }
        catch (ObjectDisposedException)
        {
            // ignore
        }
    }

    /// <summary>
    /// An exception from the availability check is logged and treated as unavailable. An exception
    /// from a success handler is logged as a warning, and the failed event is raised instead.
    /// </summary>
    public async void TryToReconnect()
    {
        bool isApiAvailable = false;
        ReconnectionFinished = false;
        try
        {
            using (_reconnectCancellationTokenSource = _cancellationTokenSourceFactory.New())
                isApiAvailable = await _webSocketConnectionSupervisor.IsApiAvailable(_reconnectCancellationTokenSource.Token);
        }
        catch (Exception e)
        {
            _logger.Error("Api is not available", e);
        }
        finally
        {
            _reconnectCancellationTokenSource = null;
        }

        if (isApiAvailable)
        {
            try
            {
                InvokeReconnectionSucceededHandler();
                return;
            }
            catch (Exception e)
            {
                _logger.Warn("Running WebSocket: Open connection failed.", e);
            }
        }

        InvokeReconnectionFailedHandler();
        ReconnectionFinished = true;
    }

    private void TryReadTestWebsiteInternal()
    {
        ReconnectionFinished = false;
        try
        {
            // Up to five tries, each after a 3000 ms delay, so a site that never answers takes at
            // least 15 seconds before the failed event.
            int counter = 5;
            using (ICancellationTokenSource cancellationTokenSource = _testWebsiteCancellationTokenSource = _cancellationTokenSourceFactory.New())
            {
                while (counter > 0)
                {
                    // Cancellation is checked only at the top of the loop, so a Cancel during a
                    // delay still lets that try's check run before the loop stops.
                    if (_testWebsiteCancellationTokenSource.IsCancellationRequested)
                        break;

                    _taskFactory.Delay(3000).Wait();
                    if (IsApiAvailable())
                    {
                        InvokeReconnectionSucceededHandler();
                        return;
                    }

                    counter--;
                }
            }
        }
        catch (Exception e)
        {
            _logger.Error("<Reconnecting> -> <Continue> failed", e);
        }

        // Cancellation, five misses and exceptions all end here with the failed event.
        _testWebsiteCancellationTokenSource = null;
        InvokeReconnectionFailedHandler();
        ReconnectionFinished = true;
    }

    private bool IsApiAvailable()
    {
        return _internetConnectionService.ReadTestWebsite(_webRequestAdapter.DefaultWebProxy);
    }

    private void InvokeReconnectionFailedHandler()
    {
        OnReconnectionFailed?.Invoke();
    }

    private void InvokeReconnectionSucceededHandler()
    {
        OnReconnectionSucceeded?.Invoke();
    }
}

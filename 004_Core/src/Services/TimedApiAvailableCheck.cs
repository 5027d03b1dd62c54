/*
 * Polls the API until it answers again. It raises OnReconnect when the API is back, and
 * OnLostInternetConnection when the network is gone or a check throws. StartTestingTimer checks
 * once straight away and otherwise starts the reconnection timer. Each tick pauses the timer,
 * checks the network and then the API, and resumes the timer only if the API is still unreachable.
 * Reconnecting and losing the connection both stop the timer before raising their event, so
 * polling restarts only through another StartTestingTimer.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Common.Adapter;
using Common.Logging;
using Core.API;
using ITimer = Common.Adapter.ITimer;

namespace Core.Services
{
    public class TimedApiAvailableCheck : ITimedApiAvailableCheck
    {
        /// <summary>
        /// Timer period in milliseconds (60 seconds), also used in the retry log message.
        /// </summary>
        private const int TimerDelay = 60000;
        /// <summary>
        /// A single API check gives up after 11000 ms.
        /// </summary>
        private const int Timeout = 11000;

        private readonly IReconnectionTimer _reconnectionTimer;
        private readonly INetworkInterface _networkInterface;
        private readonly ILogger _logger;
        private readonly IApiService _apiService;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
        private readonly ITask _task;


        public event ApiAvailableHandler OnReconnect;
        public event LostInternetConnectionHandler OnLostInternetConnection;

        public TimedApiAvailableCheck(INetworkInterface networkInterface, IReconnectionTimer reconnectionTimer,
                                      IApiService apiService, 
                                      IWebExceptionAnalyzer webExceptionAnalyzer, ITask task, ILogger logger)
        {
            _networkInterface = networkInterface;
            _reconnectionTimer = reconnectionTimer;
            _logger = logger;
            _apiService = apiService;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _task = task;

            // The delay is set here, before any start, because StartReconnectionTimer uses
            // TimerDelay on its first start.
            _reconnectionTimer.TimerDelay = TimerDelay;
            _reconnectionTimer.ReconnectionTimerElapsed +=  TimerOnElapsed;
        }

        /// <summary>
        /// Declared async void, so every exception is caught here and reported as a lost connection
        /// instead of escaping to the caller.
        /// </summary>
        public async void StartTestingTimer()
        {
            try
            {
                var isApiAvailable = await IsApiAvailable();
                if (isApiAvailable)
                {
                    HandleReconnected();
                    return;
                }
                    
                _reconnectionTimer.StartReconnectionTimer();
            }
            catch (Exception e)
            {
                HandleLostInternetConnection(e);
            }
        }

        public void StopTestingTimer()
        {
            _reconnectionTimer.StopReconnectionTimer();
        }

        private async void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                // Pausing first stops the timer from firing again while the awaited check below is
                // still running.
                _reconnectionTimer.PauseReconnectionTimer();

                var isNetworkAvailable = _networkInterface.GetIsNetworkAvailable();
                if (!isNetworkAvailable)
                {
                    HandleLostInternetConnection();
                    return;
                }
                    
                var isApiAvailable = await IsApiAvailable();
                if (isApiAvailable)
                {
                    HandleReconnected();
                    return;
                }
                   
                // With TimerDelay at 60000, this logs "Next try in 60 seconds."
                _logger.Info($"API still not answering. Next try in {TimerDelay / 1000} seconds.");
                   
                _reconnectionTimer.ResumeReconnectionTimer();
            }
            catch (Exception e)
            {
                HandleLostInternetConnection(e);
            }
        }

        /// <summary>
        /// Returns false on a timeout or on a 502 or 500 WebException. Any other exception
        /// propagates, and both callers report it as a lost connection.
        /// </summary>
        private async Task<bool> IsApiAvailable()
        {
            try
            {
                var checkingTask = _task.Run(() => _apiService.ExecuteWithAccessTokenAsync<GetMetadataResponse>(new GetMetadata(null, "/")));
                // The request races an 11-second delay. If the request has not finished by then,
                // it is left running and the check counts as failed.
                var completedTask = await _task.WhenAny(checkingTask, _task.Delay(Timeout));
                if (checkingTask.IsCompleted)
                {
                    // When the request won the race, awaiting it makes a failed request throw here
                    // instead of being counted as available.
                    await completedTask;
                    return true;
                }
                _logger.Error("Too big timeout for checking connection");
                return false;
            }
            catch (WebException exception) when (_webExceptionAnalyzer.IsBadGateway502(exception))
            {
                return false;
            }
            catch (WebException exception) when (_webExceptionAnalyzer.IsInternalServerError500(exception))
            {
                return false;
            }
        }

        private void HandleReconnected()
        {
            // Stopping also detaches the tick handler, so a later start subscribes it exactly
            // once.
            _reconnectionTimer.StopReconnectionTimer();
            InvokeApiAvailableHandler();
        }

        private void HandleLostInternetConnection(Exception exception)
        {
            _reconnectionTimer.StopReconnectionTimer();
            _logger.Info("Lost Internet connection while waiting for API", exception);
            InvokeLostInternetConnection();
        }

        private void HandleLostInternetConnection()
        {
            _reconnectionTimer.StopReconnectionTimer();
            _logger.Info("Lost Internet connection while waiting for API");
            InvokeLostInternetConnection();
        }

        private void InvokeApiAvailableHandler()
        {
            OnReconnect?.Invoke();
        }

        private void InvokeLostInternetConnection()
        {
            OnLostInternetConnection?.Invoke();
        } 
    }
}

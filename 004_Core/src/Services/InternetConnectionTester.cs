/*
 * Decides whether the test site is reachable, retrying while blocking the caller. It also watches
 * for reconnection through a timer. Once a tick finds the network and the site back, the timer
 * stops and OnReconnect is raised. The constructor subscribes to the timer and sets its delay, so
 * callers only start waiting with BeginWaitingForReconnect and stop it with
 * CancelWaitingForReconnect.
 */
using System;
using Common.Adapter;
using Common.Adapter.WebRequest;
using Common.Logging;
using System.Timers;

namespace Core.Services
{
    public class InternetConnectionTester : IInternetConnectionTester
    {
        const int RetryDelay = 2000;

        private readonly IInternetConnectionService _internetConnectionService;
        private readonly ITask _task;
        private readonly IWebRequest _webRequestAdapter;
        private readonly INetworkInterface _networkInterface;
        private readonly ILogger _logger;
        private readonly IReconnectionTimer _reconnectionTimer;
        private const int TimerDelay = 30000;

        public event InternetAvailableHandler OnReconnect;

        public InternetConnectionTester(IInternetConnectionService internetConnectionService, IWebRequest webRequestAdapter,
            ITask task, INetworkInterface networkInterface, ILogger logger, IReconnectionTimer reconnectionTimer)
        {
            _internetConnectionService = internetConnectionService;
            _webRequestAdapter = webRequestAdapter;
            _task = task;
            _networkInterface = networkInterface;
            _logger = logger;
            _reconnectionTimer = reconnectionTimer;
            _reconnectionTimer.ReconnectionTimerElapsed += TimerOnElapsed;
            _reconnectionTimer.TimerDelay = TimerDelay;
        }

        /// <summary>
        /// Blocks the calling thread on every check through .Result. An exception from a check is
        /// logged and counts as unreachable.
        /// </summary>
        public bool IsOnline(int maxTryCount = 5)
        {
            var defaultWebProxy = _webRequestAdapter.DefaultWebProxy;
            bool isTestWebsiteAvailable = false;

            try
            {
                // First test may fail on the first launch because the proxy credentials are not known yet
                isTestWebsiteAvailable = _internetConnectionService.IsApiAvailable(defaultWebProxy).Result;
            }
            catch (Exception e)
            {
                _logger.Error($"{nameof(IsOnline)} failed", e);
            }

            int count = 0;
            var sleepTime = RetryDelay;

            // Up to maxTryCount retries follow the first attempt, each followed by a doubling
            // wait. With the default of 5 and no success, there are 6 attempts and waits of 2000,
            // 4000, 8000, 16000 and 32000, which total 62000. The wait also follows a retry that
            // succeeds. A maxTryCount of 0 or less leaves only the first attempt.
            while (!isTestWebsiteAvailable && count < maxTryCount)
            {
                count += 1;
                try
                {
                    isTestWebsiteAvailable = _internetConnectionService.IsApiAvailable(defaultWebProxy).Result;
                }
                catch (Exception e)
                {
                    _logger.Error($"{nameof(IsOnline)} failed at {count} time", e);
                }

                var currentSleep = sleepTime;
                _task.Delay(currentSleep).Wait();
                sleepTime *= 2;
            }

            return isTestWebsiteAvailable;
        }

        public void BeginWaitingForReconnect()
        {
            _reconnectionTimer.StartReconnectionTimer();
        }

        public void CancelWaitingForReconnect()
        {
            _reconnectionTimer.StopReconnectionTimer();
        }

        /// <summary>
        /// Calls ReadTestWebsite directly, so this check has no 11-second bound. While the network
        /// or site is unavailable, a tick does nothing.
        /// </summary>
        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            if (_networkInterface.GetIsNetworkAvailable() && _internetConnectionService.ReadTestWebsite(_webRequestAdapter.DefaultWebProxy))
            {
                HandleReconnected();
            } 
        }

        private void HandleReconnected()
        {
            // The timer is stopped first, so a handler that calls BeginWaitingForReconnect starts
            // a fresh wait rather than having it stopped afterwards.
            CancelWaitingForReconnect();
            InvokeInternetAvailableHandler();
        }

        private void InvokeInternetAvailableHandler()
        {
            OnReconnect?.Invoke();
        }
    }
}

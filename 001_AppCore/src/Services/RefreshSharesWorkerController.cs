/*
 * Starts and stops the share refresh worker in response to session state changes. Starting is
 * posted to the UI synchronization context and runs later there; stopping blocks the caller until
 * the worker signals completion or ten seconds pass, whichever comes first.
 */
using System;
using System.Threading.Tasks;
using Common.Enumerations;
using Common.Logging;

namespace App.Core.Services
{
    public class RefreshSharesWorkerController : IRefreshSharesWorkerController
    {
        private readonly IRefreshSharesWorker _refreshSharesWorker;
        private readonly ILogger _logger;
        private readonly IUiContext _uiContext;
        private const int SecondsToWaitUntilRefreshSharesWorkerStopped = 10;

        public RefreshSharesWorkerController(IRefreshSharesWorker refreshSharesWorker, ILogger logger, IUiContext uiContext)
        {
            _refreshSharesWorker = refreshSharesWorker;
            _logger = logger;
            _uiContext = uiContext;
        }

        public void StartRefreshSharesWorker()
        {
            // Post returns at once, so this method returns before Start has run.
            _uiContext.Context.Post(_ => { _refreshSharesWorker.Start(); }, null);
        }

        public void StopRefreshSharesWorker()
        {
            // Blocks the calling thread for up to about ten seconds; exceptions are caught inside,
            // so Wait does not rethrow them.
            StopRefreshSharesWorkerInternal().Wait();
        }

        /// <summary>
        /// Active states start an idle worker and NotActive or SwitchedOut stop it; an active state
        /// with the worker already running does nothing.
        /// </summary>
        public void OnSessionStateChangedStartStopOrIgnore(object sender, SessionStateChangedEventArgs sessionStateChangedEventArgs)
        {
            if (ShouldStartRefreshSharesWorker(sessionStateChangedEventArgs))
            {
                StartRefreshSharesWorker();
                return;
            }
            
            if (ShouldStopRefreshSharesWorker(sessionStateChangedEventArgs))
            {
                StopRefreshSharesWorker();
            }
        }

        private bool ShouldStartRefreshSharesWorker(SessionStateChangedEventArgs sessionStateChangedEventArgs)
        {
            return sessionStateChangedEventArgs.State != SessionStateValue.NotActive
                   && sessionStateChangedEventArgs.State != SessionStateValue.SwitchedOut
                   && !_refreshSharesWorker.IsRunning;
        }

        private static bool ShouldStopRefreshSharesWorker(SessionStateChangedEventArgs sessionStateChangedEventArgs)
        {
            return sessionStateChangedEventArgs.State is SessionStateValue.NotActive or SessionStateValue.SwitchedOut;
        }

        private async Task StopRefreshSharesWorkerInternal()
        {
            try
            {
                var taskCompletionSource = _refreshSharesWorker.StopAsync();
                if (taskCompletionSource == null)
                {
                    return;
                }

                // A timeout is not reported: the method returns normally whether the worker
                // finished or ten seconds elapsed.
                await Task.WhenAny(
                    Task.Delay(TimeSpan.FromSeconds(SecondsToWaitUntilRefreshSharesWorkerStopped)),
                    taskCompletionSource.Task);
            }
            catch (Exception e)
            {
                _logger.Error("RefreshSharesWorker StopAsync failed: ", e);
            }
        }
    }
}

/*
 * Refreshes the share list on a BackgroundWorker thread. After Start, each cycle fetches shares
 * and share links from the API, maps both to Share models, joins them and hands the result to the
 * share service, then waits five minutes in one-second steps. A cycle is skipped while an update
 * is flagged, no user is cached or no internet connection is reported. StopAsync requests
 * cancellation and returns the completion source from Start, which the completed handler sets once
 * the loop exits.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Common.Logging;
using Common.UserManagement;
using Core.API;
using Core.Services;

namespace App.Core.Services
{
    public class RefreshSharesWorker : IRefreshSharesWorker
    {
        private readonly IUserCache _userCache;
        private readonly IApiService _apiService;
        private readonly IInternetConnectionService _internetConnectionService;
        private readonly IShareService _shareService;
        private readonly IMapper _mapper;
        /// <summary>
        /// Static, so the flag is shared by every instance in the process; Start clears it and each
        /// cycle sets it around the fetch.
        /// </summary>
        private static bool _updateInProgress;
        private readonly BackgroundWorker _worker;
        private readonly ILogger _logger;
        /// <summary>
        /// Replaced by each Start that launches the worker and completed when that run ends; null
        /// until the first Start.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletionSource;
        private const int Delay = 1000;
        /// <summary>
        /// Five minutes in milliseconds; with the 1000 ms Delay this is 300 sleep steps.
        /// </summary>
        private const int Interval = 5 * 60 * 1000;

        public bool IsRunning => _worker.IsBusy;

        public RefreshSharesWorker(ILogger logger, IUserCache userCache, IApiService apiService, IInternetConnectionService internetConnectionService, IShareService shareService, IMapper mapper)
        {
            _userCache = userCache;
            _apiService = apiService;
            _internetConnectionService = internetConnectionService;
            _shareService = shareService;
            _logger = logger;
            _mapper = mapper;
            _worker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true
            };
            _worker.DoWork += WorkerDoWork;
            _worker.RunWorkerCompleted += WorkerOnRunWorkerCompleted;
        }

        private void WorkerOnRunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            _taskCompletionSource.SetResult(true);
        }

        private void WorkerDoWork(object? sender, DoWorkEventArgs e)
        {
            while (!_worker.CancellationPending)
            {
                try
                {
                    if (_updateInProgress || _userCache.GetCurrentUser() == null || !_internetConnectionService.CanConnectToInternet())
                    {
                        WaitForNextRun(Interval, Delay);
                        continue;
                    }

                    _updateInProgress = true;
                    global::App.Core.Models.Share[] shares = GetSharesFromApi();
                    global::App.Core.Models.Share[] shareLinks = GetSharelinksFromApi();

                    // If either fetch fails, the cycle is skipped until the next interval,
                    // and the existing shares are left unchanged.
                    if (shareLinks == null || shares == null)
                    {
                        _updateInProgress = false;
                        WaitForNextRun(Interval, Delay);
                        continue;
                    }

                    var allShares = new Models.Share[shares.Length + shareLinks.Length];
                    shares.CopyTo(allShares, 0);
                    shareLinks.CopyTo(allShares, shares.Length);
                    _shareService.Set(allShares.ToList());
                }
                catch (Exception ex)
                {
                    _logger.Error("Updating shares failed", ex);
                }

                // Reached after both a successful cycle and a caught exception, so a failure does
                // not leave the flag set.
                _updateInProgress = false;

                // Checked before waiting so a stop requested during the fetch ends the loop
                // without another sleep step.
                if (_worker.CancellationPending)
                {
                    return;
                }

                WaitForNextRun(Interval, Delay);
            }
        }

        private void WaitForNextRun(int interval, int delay)
        {
            // Cancellation is checked before each sleep, so a stop ends the wait within about one
            // Delay.
            for (var i = 0; i < interval; i += delay)
            {
                if (_worker.CancellationPending)
                {
                    break;
                }

                Thread.Sleep(delay);
            }
        }

        /// <summary>
        /// Cancellation is requested only when the worker is busy; the returned source is the one
        /// from the latest Start, already completed if that run has ended, or null if Start never
        /// ran.
        /// </summary>
        public TaskCompletionSource<bool>? StopAsync()
        {
            _shareService.Get().ToList().Clear();
            if (_worker.IsBusy)
            {
                _worker.CancelAsync();
            }

            return _taskCompletionSource;
        }

        public void Start()
        {
            // The flag is cleared even when the worker is busy; Start on a busy worker launches
            // nothing and keeps the existing completion source.
            _updateInProgress = false;
            if (!_worker.IsBusy)
            {
                _taskCompletionSource = new TaskCompletionSource<bool>();
                _worker.RunWorkerAsync(null);
            }
        }

        private global::App.Core.Models.Share[] GetSharelinksFromApi()
        {
            try
            {
                // We need synchronous behavior here, hence we use Result
                var shareLinks =  _apiService.ExecuteWithAccessTokenAsync(new GetAllSharelink()).Result;
                return _mapper.Map<GetSharelinkResponse[], global::App.Core.Models.Share[]>(shareLinks);
            }
            catch (Exception)
            {
                // Any exception, including one wrapped by Result or raised by mapping, is logged
                // at info level and turned into null, which makes the loop skip the cycle.
                _logger.Info("Failed to get sharelinks (files) from API");
            }

            return null;
        }

        private global::App.Core.Models.Share[] GetSharesFromApi()
        {
            try
            {
                // We need synchronous behavior here, hence we use Result
                var shares = _apiService.ExecuteWithAccessTokenAsync(new GetAllShare()).Result;
                return _mapper.Map<GetShareResponse[], global::App.Core.Models.Share[]>(shares);
            }
            catch (Exception)
            {
                _logger.Info("Failed to get shares (folders) from API");
            }

            return null;
        }
    }
}

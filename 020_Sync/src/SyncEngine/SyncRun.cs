/*
 * Starts one sync pass on a background task and reports its outcome through the SyncRunCompleted
 * or SyncRunFailed events. A shared running flag, checked and set under a static lock, stops a
 * second start from running in parallel. The flag is cleared on completion, failure and
 * cancellation. The transfer callbacks add byte counts to the current session's transfer info.
 */
using System;
using System.Threading.Tasks;
using Common.Adapter;
using Common.Extensions;
using Common.Logging;
using Common.UserManagement;
using Core.Services;
using Core.Sync;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public class SyncRun : ISyncRun
{
    private readonly ICancellationTokenSourceFactory _cancellationTokenSourceFactory;
    private readonly IGlobalSyncRunInformation _globalSyncRunInformation;
    private readonly ILogger _logger;
    private readonly ILuidFactory _luidFactory;
    private readonly ISyncRunner _syncRunner;
    private readonly ITask _task;
    private readonly IUserCache _userCache;
    /// <summary>
    /// Set only while a run is active. Cancel does nothing when it is null, which is the case
    /// before a run creates it and after the run ends.
    /// </summary>
    private ICancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// Static, so the check-and-set is serialized across every SyncRun instance in the process.
    /// </summary>
    private static readonly object StartLock = new object();

    public SyncRun(ISyncRunner syncRunner, ITask task, ICancellationTokenSourceFactory cancellationTokenSourceFactory,
        ILogger logger, ILuidFactory luidFactory, IGlobalSyncRunInformation globalSyncRunInformation,
        IUserCache userCache)
    {
        _syncRunner = syncRunner;
        _task = task;
        _cancellationTokenSourceFactory = cancellationTokenSourceFactory;
        _logger = logger;
        _luidFactory = luidFactory;
        _globalSyncRunInformation = globalSyncRunInformation;
        _userCache = userCache;
    }

    public ISyncSession SyncSession { get; set; }
    public bool UserAclChanged { get; set; }

    public event OnSyncRunCompleted SyncRunCompleted;
    public event OnSyncRunFailed SyncRunFailed;

    /// <summary>
    /// The value returned by Run is discarded, so Start does not wait for the run. The result
    /// arrives later through the events.
    /// </summary>
    public void Start()
    {
        _task.Run((Func<Task>) StartAsync);
    }

    public void Cancel()
    {
        _cancellationTokenSource?.Cancel();
    }

    public void OnChunkUploaded(long uploadedBytes)
    {
        SyncSession.SyncTransferInfo.UploadedBytes += uploadedBytes;
    }

    public void OnChunkDownloaded(long downloadedBytes)
    {
        SyncSession.SyncTransferInfo.DownloadedBytes += downloadedBytes;
    }

    public void OnTotalUpSyncBytesChanged(ulong bytesToUpload)
    {
        // Each call adds to the running total instead of replacing it. The ulong is cast to long
        // before the addition.
        SyncSession.SyncTransferInfo.TotalBytesToUpload += (long)bytesToUpload;
    }

    public void OnTotalDownSyncBytesChanged(ulong bytesToDownload)
    {
        SyncSession.SyncTransferInfo.TotalBytesToDownload += (long)bytesToDownload;
    }

    private async Task StartAsync()
    {
        // A process-wide guard against concurrent runs. The check and the set happen under one lock.
        lock (StartLock)
        {
            if (_globalSyncRunInformation.IsRunning)
            {
                _logger.Warn("SyncRun: tried to start sync, but is already running");
                return;
            }

            _globalSyncRunInformation.IsRunning = true;
        }
        
        try
        {
            _logger.Info($"{nameof(SyncRun)}: started Sync-Processes: {SyncProcessCounter.Count()}");
            _userCache.TryGetCurrentUser(out InMemoryUser user);

            // A new token source is created for each run. It is set back to null in finally, so a
            // later Cancel cannot reach a finished run.
            _cancellationTokenSource = _cancellationTokenSourceFactory.New();
            // RootData always builds single-folder root data from the cached user's sync folder
            // path and current API root path.
            await _syncRunner.Run(SyncSession, UserAclChanged, RootData(user.SyncFolderPath, user), _cancellationTokenSource.Token);

            FinalizeSyncCompleted();
        }
        catch (OperationCanceledException e)
        {
            // Cancellation clears the running flag without raising either event.
            _logger.Info("SyncRun: canceled", e);
            _globalSyncRunInformation.IsRunning = false;
        }
        catch (Exception e)
        {
            // Any other exception clears the flag and raises SyncRunFailed with that exception.
            FinalizeSyncFailed(e);
        }
        finally
        {
            _cancellationTokenSource = null;
        }
    }

    private SyncRunRootData RootData(string syncPath, InMemoryUser user)
    {
        var rootData = new SyncRunRootData
        {
            Luid = _luidFactory.GetLuidByPath(syncPath),
            LocalRootPath = syncPath,
            IsMultifolder = false,
            ApiRootPath = user.CurrentApiSyncRootPath
        };

        return rootData;
    }

    /// <summary>
    /// The flag is cleared before the event fires, so a handler that starts a new run is not
    /// rejected as already running.
    /// </summary>
    private void FinalizeSyncCompleted()
    {
        _globalSyncRunInformation.IsRunning = false;
        SyncRunCompleted?.Invoke();
    }

    private void FinalizeSyncFailed(Exception e)
    {
        _globalSyncRunInformation.IsRunning = false;
        SyncRunFailed?.Invoke(e);
    }
}

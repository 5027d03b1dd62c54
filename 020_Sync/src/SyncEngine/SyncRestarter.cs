/*
 * Decides after a sync run whether another run follows, and keeps the retry counter in step. A
 * required restart wins if the error list does not block it; this resets the counter and clears
 * the filesystem change flag. Otherwise a retry is taken while validation allows it, and the
 * counter goes up. Otherwise the counter is reset and false is returned.
 */
using Common.Logging;
using Sync.Synchronization.SyncEngine;
using Sync.Services;

namespace Sync.SyncEngine;

public class SyncRestarter : ISyncRestarter
{
    private readonly ILogger _logger;
    private readonly ISubscriptionService _subscriptionService;
    private readonly ISyncErrorController _syncErrorController;
    private readonly IFilesystemChange _filesystemChange;
    private readonly IRetryCounter _retryCounter;
    private readonly ISyncRestartValidation _syncRestartValidation;

    public SyncRestarter(
        ILogger logger,
        ISubscriptionService subscriptionService,
        ISyncErrorController syncErrorController,
        IFilesystemChange filesystemChange,
        IRetryCounter retryCounter,
        ISyncRestartValidation syncRestartValidation)
    {
        _logger = logger;
        _subscriptionService = subscriptionService;
        _syncErrorController = syncErrorController;
        _filesystemChange = filesystemChange;
        _retryCounter = retryCounter;
        _syncRestartValidation = syncRestartValidation;
    }

    public bool ShouldRestartSync(ISyncSession syncSession, bool syncStartRequested)
    {
        // Read up front so the restart log shows the subscription state seen when the decision
        // started.
        var untreatedSubscriptionChanges = UntreatedSubscriptionChanges();

        if (_syncRestartValidation.IsRestartRequired(syncSession.PidRebuild, syncStartRequested) &&
            _syncRestartValidation.SyncIsNotBlockedByErrorList())
        {
            // IsDetected is read here for the log before Reset clears the flag on the next line.
            HandleRequiredRestart(syncSession, untreatedSubscriptionChanges, syncStartRequested,
                _filesystemChange.IsDetected());
            // Clearing the flag keeps the same change from forcing another required restart next
            // time.
            _filesystemChange.Reset();
            return true;
        }

        // Reached when no restart is required or the errors block it. For example, non-fatal
        // errors with retries left lead here.
        if (_syncRestartValidation.FurtherSyncRunAllowed())
        {
            HandleRetry();
            return true;
        }

        // Only the log message differs: a requested start with the counter used up is reported
        // separately.
        if (syncStartRequested && !_retryCounter.CanRetry())
            _logger.Info("SyncRestarter: Sync would like to be restarted but hit the max. additional try count.");
        else
            _logger.Info(
                $"{nameof(SyncRestarter)}: Sync doesn't restart, because there is no need to: {NoFatalErrorsOnly()} or has errors that need to be solved manually: {_syncErrorController.HasFatalErrorsOnly()}");
        // Resetting on the way out gives a later run the full retry allowance again.
        _retryCounter.Reset();
        return false;
    }

    private bool NoFatalErrorsOnly() => !_syncErrorController.HasFatalErrorsOnly();

    private bool HasNonFatalError() => _syncErrorController.HasNonFatalErrors();

    private void HandleRetry()
    {
        _logger.Info($"{nameof(SyncRestarter)}: Sync restart because: {nameof(HasNonFatalError)}: {HasNonFatalError()}.");
        _retryCounter.Increase();
    }

    private void HandleRequiredRestart(ISyncSession syncSession, bool untreatedSubscriptionChanges, bool syncStartRequested, bool fileSystemHasChanged)
    {
        // A required restart is not counted as a retry, so the counter starts again from zero.
        _retryCounter.Reset();
        LogRestartReason(syncSession, syncStartRequested, untreatedSubscriptionChanges, fileSystemHasChanged);
    }

    private void LogRestartReason(ISyncSession syncSession, bool syncStartRequested, bool untreatedSubscriptionChanges,
        bool fileSystemHasChanged)
    {
        _logger.Info(
            $"{nameof(SyncRestarter)}: Sync restart required because {nameof(syncStartRequested)}: {syncStartRequested}; {nameof(syncSession.PidRebuild)}: {syncSession.PidRebuild}; {nameof(untreatedSubscriptionChanges)}: {untreatedSubscriptionChanges};{nameof(fileSystemHasChanged)}: {fileSystemHasChanged}");
    }

    private bool UntreatedSubscriptionChanges() => _subscriptionService.GetPendingSyncableSubscriptions().Any();
}

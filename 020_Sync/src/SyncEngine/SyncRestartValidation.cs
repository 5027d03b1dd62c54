/*
 * Answers the three checks SyncRestarter makes after a run: whether a restart is required, whether
 * the error list blocks it, and whether a retry is allowed. Each answer is read from the injected
 * services at call time; nothing is stored here.
 */
using Sync.Services;

namespace Sync.SyncEngine;

public class SyncRestartValidation : ISyncRestartValidation
{
    private readonly IFilesystemChange _filesystemChange;
    private readonly IRetryCounter _retryCounter;
    private readonly IRootChashesEvaluator _rootChashesEvaluator;
    private readonly ISubscriptionService _subscriptionService;
    private readonly ISyncErrorController _syncErrorController;

    public SyncRestartValidation(
        IFilesystemChange filesystemChange,
        IRetryCounter retryCounter,
        ISyncErrorController syncErrorController,
        ISubscriptionService subscriptionService,
        IRootChashesEvaluator rootChashesEvaluator)
    {
        _filesystemChange = filesystemChange;
        _retryCounter = retryCounter;
        _syncErrorController = syncErrorController;
        _subscriptionService = subscriptionService;
        _rootChashesEvaluator = rootChashesEvaluator;
    }

    public bool IsRestartRequired(bool syncSessionPidRebuild, bool syncStartRequested)
    {
        // True if any trigger holds: an explicit start request, a detected filesystem change, a
        // pid rebuild in this session, or pending syncable subscriptions.
        return ((syncStartRequested || _filesystemChange.IsDetected()) || syncSessionPidRebuild ||
                _subscriptionService.GetPendingSyncableSubscriptions().Any());
    }

    /// <summary>
    /// True unless the errors are fatal ones only; HasNoErrors also allows the run when the list is
    /// empty.
    /// </summary>
    public bool SyncIsNotBlockedByErrorList() => !_syncErrorController.HasFatalErrorsOnly() || _syncErrorController.HasNoErrors();

    public bool FurtherSyncRunAllowed()
    {
        var retryCounterIsLowerThanEnough = _retryCounter.CanRetry();
        var shouldRetry = ShouldRetry();
        var noFatalErrorsOnly = NoFatalErrorsOnly();
        // All three must hold: retries left, a reason to retry (non-fatal errors or differing root
        // chashes), and not only fatal errors.
        return retryCounterIsLowerThanEnough && shouldRetry && noFatalErrorsOnly;
    }

    private bool ShouldRetry()
    {
        return _syncErrorController.HasNonFatalErrors() || _rootChashesEvaluator.HasDifferentRootChashes();
    }

    private bool NoFatalErrorsOnly() => !_syncErrorController.HasFatalErrorsOnly();
}

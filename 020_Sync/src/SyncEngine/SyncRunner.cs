/*
 * Runs one sync for a root. It fetches the API root, reloads the member graph and prepares the
 * database (pass 0). It stops early if the API root is missing, a multifolder root was replaced,
 * or nothing changed. Otherwise pass 1 (announced as downloading) and pass 2 (announced as
 * uploading) run, with member hashes refreshed after each. Folder sizes are then recalculated,
 * pids are updated with a WebSocket resubscribe if they changed, and old cache files are removed.
 * Cancellation is checked between the major steps by throwing.
 */
using Common.DB.Models;
using Common.Logging;
using Core.Logging;
using Core.Services;
using Core.Sync;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Services;
using Sync.Services.SyncWorkerService;
using Sync.SyncLifetime;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;
using Sync.WebSocket;

namespace Sync.SyncEngine;

public class SyncRunner : ISyncRunner, ISetTotalUpSyncData, ISyncPass2Runner
{
	private readonly IApiMemberCollector _apiMemberCollector;
	private readonly ICacheCleaner _cacheCleaner;
	private readonly IContentEncryptor _contentEncryptor;
	private readonly ILogger _logger;
	private readonly IMemberHashUpdaterFacade _memberHashUpdaterFacade;
	private readonly IPerformanceLogger _performanceLogger;
	private readonly IPidRebuildService _pidRebuildService;
	private readonly IShellItemService _shellItemService;
	private readonly ISubscriptionService _subscriptionService;
	private readonly ISyncDataStore _syncDataStore;
	private readonly ISyncErrorsHelper _syncErrorsHelper;
	private readonly ISyncEventManager _syncEventManager;
	private readonly ISyncLifetimeWatcher _syncLifetimeWatcher;
	private readonly ISyncPass1Service _syncPass1Service;
	private readonly ISyncPass2 _syncPass2;
	private readonly ISyncPreparer _syncPreparer;
	private readonly ISyncWorkerService _syncWorkerService;
	private readonly IWebSocketClient _webSocketClient;
	private readonly IMemoryLogger _memoryLogger;

	public SyncRunner(
		ISyncEventManager syncEventManager,
		ISyncPass1Service syncPass1Service,
		ILogger logger,
		ISyncWorkerService syncWorkerService,
		IPidRebuildService pidRebuildService,
		IShellItemService shellItemService,
		IWebSocketClient webSocketClient,
		ISubscriptionService subscriptionService,
		ISyncPreparer syncPreparer,
		IContentEncryptor contentEncryptor,
		ISyncErrorsHelper syncErrorsHelper,
		ISyncPass2 syncPass2,
		IMemberHashUpdaterFacade memberHashUpdaterFacade,
		IPerformanceLogger performanceLogger,
		ISyncDataStore syncDataStore,
		ICacheCleaner cacheCleaner,
		IApiMemberCollector apiMemberCollector,
		ISyncLifetimeWatcher syncLifetimeWatcher,
		IMemoryLogger memoryLogger)
	{
		_syncEventManager = syncEventManager;
		_syncPass1Service = syncPass1Service;
		_logger = logger;
		_syncWorkerService = syncWorkerService;
		_pidRebuildService = pidRebuildService;
		_shellItemService = shellItemService;
		_webSocketClient = webSocketClient;
		_subscriptionService = subscriptionService;
		_syncPreparer = syncPreparer;
		_contentEncryptor = contentEncryptor;
		_syncErrorsHelper = syncErrorsHelper;
		_syncPass2 = syncPass2;
		_memberHashUpdaterFacade = memberHashUpdaterFacade;
		_performanceLogger = performanceLogger;
		_syncDataStore = syncDataStore;
		_cacheCleaner = cacheCleaner;
		_apiMemberCollector = apiMemberCollector;
		_syncLifetimeWatcher = syncLifetimeWatcher;
		_memoryLogger = memoryLogger;
	}

	public void SetTotalUpSyncData(ISyncSession syncSession)
	{
		// Files the store reports without a pid make up the upload total; encrypted ones count at
		// their encrypted size.
		var unpendedLocalMembersOnly = _syncDataStore.GetFilesWithoutPid();
		var totalSize = unpendedLocalMembersOnly.Sum(GetMemberSize);
		// Adds to the existing total rather than replacing it.
		syncSession.SyncTransferInfo.TotalBytesToUpload += totalSize;
	}
	
	public virtual async Task SyncPass2(ISyncSession syncSession, CancellationToken ct, LocalMember? localMember, string? localMemberPath)
	{
		// The third argument of DoSyncPass2 is always null from this entry point.
		await _syncPass2.DoSyncPass2(syncSession, ct, null, localMember, localMemberPath);
	}

	public virtual async Task Run(ISyncSession syncSession, bool userAclChanged, SyncRunRootData rootData, CancellationToken ct)
	{
		_memoryLogger.Start(MemoryMeasurePoint.SyncStart);
		_syncEventManager.RaiseSyncPresync();
		_logger.Info($"{nameof(SyncRunner)}: Starting sync. For luid: {rootData.Luid}. Is Multifolder: {rootData.IsMultifolder}");

		var apiRoot = await _syncWorkerService.GetApiRootMeta(rootData.ApiRootPath);
		// The heartbeat marks progress after the network call, and cancellation is checked before
		// any local state is reloaded.
		_syncLifetimeWatcher.LogProcessHeartBeat();
		ct.ThrowIfCancellationRequested();

		// The store is reloaded even when the run is skipped just below.
		ReloadSyncDataStore(rootData);

		// A missing API root and a replaced multifolder end the run here with the same log
		// message, before duration measuring starts.
		if (apiRoot == null || MultifolderWasReplaced(rootData, apiRoot, syncSession))
		{
			_logger.Info("Api root not found. Skipping sync run for luid: "
			             + rootData.Luid + ". ApiRootPath: "
			             + rootData.ApiRootPath);
			return;
		}

		var startedAt = DateTime.UtcNow;
		_performanceLogger.StartMeasuring("SyncDuration");

		// Prepare db for Sync Run
		_performanceLogger.StartMeasuring("SyncPass0");
		// Pass 0 must come before the change check, which compares against the prepared data.
		_syncPreparer.Prepare(rootData, ct);
		_performanceLogger.StopMeasuring("SyncPass0");

		_syncEventManager.RaiseSyncNoDataTransfer();
		_shellItemService.RefreshExplorers();
		// Must run before the change check: it can set PidRebuild, which alone forces passes 1 and
		// 2 even when chashes are unchanged.
		HandlePidRebuildIfNecessary(syncSession, apiRoot);

		// Check changes by rootChash or Mhash, no changed chash, no sync needed
		if (!_syncPreparer.IsRootChashOrMhashChanged(apiRoot) && !userAclChanged && !syncSession.PidRebuild)
		{
			// Reached when neither root chash nor Mhash changed, the ACL did not change and no pid
			// rebuild is pending; failed members are still reported.
			_logger.Info("SyncRunner: Root chashes or Mhash didn't change. No sync required.");
			_syncErrorsHelper.ReportFailedLocalMembers();
			return;
		}

		// Reset before pass 1 so this run's collection starts empty.
		_apiMemberCollector.Reset();

		// Pass 1
		_performanceLogger.StartMeasuring("SyncPass1");
		await HandleSyncPass1(syncSession, ct, apiRoot);
		_performanceLogger.StopMeasuring("SyncPass1");

		_performanceLogger.StartMeasuring("RefreshMetadataAfterSyncPass1");
		RefreshMetaDataAfterSyncPass(ct);
		_performanceLogger.StopMeasuring("RefreshMetadataAfterSyncPass1");
		// The upload total is taken after pass 1 and its hash refresh, from files still without a
		// pid, and before pass 2 starts uploading.
		SetTotalUpSyncData(syncSession);

		// Pass 2
		_performanceLogger.StartMeasuring("SyncPass2");
		await HandleSyncPass2(syncSession, ct, apiRoot);
		_performanceLogger.StopMeasuring("SyncPass2");

		_performanceLogger.StartMeasuring("RefreshMetadataAfterSyncPass2");
		RefreshMetaDataAfterSyncPass(ct);
		_logger.Info("### SyncRunner: RecalculateFolderSize");
		// Folder sizes are recalculated once, after both passes have changed the store.
		_syncDataStore.RecalculateFolderSize();
		_performanceLogger.StopMeasuring("RefreshMetadataAfterSyncPass2");

		_shellItemService.RefreshExplorers();

		// Extended sync run work
		UpdatePidsAndResubscribeWhenChanged();

		_syncEventManager.RaiseSyncNoDataTransfer();

		// Logged before the final cancellation check, so a cancelled run is still logged, with
		// IsCancelled true, and then throws.
		LogSyncDuration(ct, startedAt);
		ct.ThrowIfCancellationRequested();

		// Cache cleanup and error reporting run only when the run was not cancelled.
		_cacheCleaner.DeleteOldCacheFiles(_syncDataStore.SyncFolder.DownloadsFolderPath);

		_syncErrorsHelper.ReportFailedLocalMembers();
		_performanceLogger.StopMeasuring("SyncDuration");
		_memoryLogger.Stop(MemoryMeasurePoint.SyncEnded);
	}
	
    private bool MultifolderWasReplaced(SyncRunRootData rootData, ApiMember apiRoot, ISyncSession syncSession)
    {
        // Only multifolder roots can count as replaced; during a pid rebuild a differing pid is
        // not treated as a replacement.
        if (!rootData.IsMultifolder || syncSession.PidRebuild)
        {
            return false;
        }

        var localRoot = _syncDataStore.GetLocalRoot();
        // A local root without a pid has nothing to compare against, so it is not treated as
        // replaced.
        if (string.IsNullOrWhiteSpace(localRoot.Pid))
        {
            return false;
        }

        return apiRoot.Pid != localRoot.Pid;
    }

	private void RefreshMetaDataAfterSyncPass(CancellationToken ct)
	{
		_memberHashUpdaterFacade.UpdateAllMemberHashes(ct);
	}

	private void UpdatePidsAndResubscribeWhenChanged()
	{
		var somethingChanged = _subscriptionService.UpdatePids();
		// ReSubscribeAsync is not awaited, so the run goes on while resubscription proceeds.
		if (somethingChanged)
			_webSocketClient.ReSubscribeAsync();
	}

	private void LogSyncDuration(CancellationToken ct, DateTime startedAt)
	{
		var finishedAt = DateTime.UtcNow;
		// UtcNow on both ends keeps the duration free of local time-zone shifts.
		var timeSpan = finishedAt - startedAt;
		_logger.Info(
			$"{nameof(SyncRunner)}: Sync run successfully completed. Duration: {timeSpan.TotalMinutes}min, IsCancelled: {ct.IsCancellationRequested}");
	}

	private void HandlePidRebuildIfNecessary(ISyncSession syncSession, ApiMember apiMember)
	{
		var pidRebuildRequired = _pidRebuildService.PidsWereRebuiltSinceLastSync(apiMember.Pid);
		if (!pidRebuildRequired)
			return;
		// The main sync and a multifolder sync prepare differently; the multifolder variant also
		// needs the parent pid.
		if (_syncDataStore.IsMainSync)
			_pidRebuildService.PrepareDataForPidRebuild(apiMember.Pid);
		else
			_pidRebuildService.PrepareDataForMultifolderPidRebuild(apiMember.Pid, apiMember.ParentPid);
		// Set only when pids were rebuilt; Run's change check and MultifolderWasReplaced both read
		// this flag.
		syncSession.PidRebuild = true;
	}

	private long GetMemberSize(IReadonlyLocalMember localMember)
	{
		// Size is cast to ulong for the encryptor, which returns the encrypted length used in the
		// upload total.
		if (localMember.IsCrypt)
			return _contentEncryptor.ToCryptByteSize((ulong)localMember.Size);
		return localMember.Size;
	}

	private async Task HandleSyncPass1(ISyncSession syncSession, CancellationToken cts, ApiMember apiRoot)
	{
		cts.ThrowIfCancellationRequested();
		_logger.Info("SyncRunner: Start SyncPass1");
		_syncEventManager.RaiseSyncDownloading();
		await _syncPass1Service.DoPass(cts, syncSession, apiRoot);
		_logger.Info("SyncRunner: End SyncPass1");
		cts.ThrowIfCancellationRequested();
		// Cloud members flagged for deletion are removed only after pass 1 finishes without
		// cancellation.
		_syncDataStore.DeleteAllCloudMemberWithDeletionPendingTrue();
	}

	private async Task HandleSyncPass2(ISyncSession syncSession, CancellationToken cts, ApiMember apiRoot)
	{
		cts.ThrowIfCancellationRequested();
		// Pass 2 starts from the local member whose pid matches the API root, which may be null,
		// and from the sync folder path.
		var localMember = _syncDataStore.FindLocalByPid(apiRoot.Pid);
		_logger.Info("SyncRunner: Start SyncPass2");
		_syncEventManager.RaiseSyncUploading();
		await SyncPass2(syncSession, cts, localMember, _syncDataStore.SyncFolder.SyncFolderPath);
		_logger.Info("SyncRunner: End SyncPass2");
		cts.ThrowIfCancellationRequested();
	}
	
	private void ReloadSyncDataStore(SyncRunRootData rootData)
	{
		_syncDataStore.ReloadMemberGraph(rootData);
	}
}

/*
 * Serves requests that the app process sends to the sync process through a CoreWCF service. Each
 * public method forwards to one or a few injected collaborators, such as the sync state machine,
 * the overlay icon analyzer, the sync data stores, the subscription service or the multifolder
 * context. Where the contract needs a result type, the method wraps the answer in one. The handler
 * holds no state of its own beyond the readonly dependencies set in the constructor. Asynchronous
 * collaborator calls are blocked on with GetAwaiter().GetResult(), so every contract method
 * returns synchronously, and several store lookups pass through Supervise for entry and exit
 * logging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Common.Logging;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Core.Crypt;
using Core.DB;
using Core.IPC;
using Core.Models;
using Core.Sync;
using CoreWCF;
using MultifolderFeature.Common;
using Sync.Crypt;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.Persistence.SDSManagement;
using Sync.Services;
using Sync.SyncEngine;
using Sync.Synchronization.SyncEngine;
using System.Linq;

namespace Sync.IPC;

[ServiceBehavior]
public class AppToSyncRequestHandler : IAppToSyncRequestHandler, IAppToSyncCommunicationContract
{
    private readonly IAsyncSyncStateMachineControlFactory _asyncSyncStateMachineControlFactory;
    private readonly IClassicSyncRunRootDataFactory _classicSyncRunRootDataFactory;
    private readonly IContainerDeletionInfoCreator _containerDeletionInfoCreator;
    private readonly ICryptContainerPathAnalyzer _cryptContainerPathAnalyzer;
    private readonly ICurrentUserUpdater _currentUserUpdater;
    private readonly IL2RPathMapper _l2RPathMapper;
    private readonly ILocalCryptContainerCreator _localCryptContainerCreator;
    private readonly ISyncDataStoreContainer _syncDataStoreContainer;
    private readonly ISyncIndependentLocalPathService _syncIndependentLocalPathService;
    private readonly ILogger _logger;
    private readonly IMemberSyncStatusAnalyzer _memberSyncStatusAnalyzer;
    private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
    private readonly IOverlayIconStatusAnalyzer _overlayIconStatusAnalyzer;
    private readonly IShareMemberProvider _shareMemberProvider;
    private readonly ISubscriptionService _subscriptionService;
    private readonly ISyncDbConnectionManager _syncDbConnectionManager;
    private readonly ISyncErrorController _syncErrorController;
    private readonly ISyncStateMachine _syncStateMachine;
    private readonly IUserKeyManager _userKeyManager;

    /// <summary>
    /// Only stores the dependencies; nothing is started, opened or queried here.
    /// </summary>
    public AppToSyncRequestHandler(ISyncStateMachine syncStateMachine, ISyncErrorController syncErrorController,
        IAsyncSyncStateMachineControlFactory asyncSyncStateMachineControlFactory, IL2RPathMapper l2RPathMapper,
        IOverlayIconStatusAnalyzer overlayIconStatusAnalyzer, IMemberSyncStatusAnalyzer memberSyncStatusAnalyzer,
        IShareMemberProvider shareMemberProvider, ICryptContainerPathAnalyzer cryptContainerPathAnalyzer,
        ILocalCryptContainerCreator localCryptContainerCreator, ISyncDataStoreContainer syncDataStore,
        ISyncIndependentLocalPathService syncIndependentLocalPathService, ICurrentUserUpdater currentUserUpdater,
        IUserKeyManager userKeyManager, ISubscriptionService subscriptionService,
        IContainerDeletionInfoCreator containerDeletionInfoCreator, ILogger logger, ISyncDbConnectionManager syncDbConnectionManager,
        IClassicSyncRunRootDataFactory classicSyncRunRootDataFactory,
        IMultifolderFeatureSyncContext multifolderFeatureSyncContext)
    {
        _syncStateMachine = syncStateMachine;
        _syncErrorController = syncErrorController;
        _asyncSyncStateMachineControlFactory = asyncSyncStateMachineControlFactory;
        _l2RPathMapper = l2RPathMapper;
        _overlayIconStatusAnalyzer = overlayIconStatusAnalyzer;
        _memberSyncStatusAnalyzer = memberSyncStatusAnalyzer;
        _shareMemberProvider = shareMemberProvider;
        _cryptContainerPathAnalyzer = cryptContainerPathAnalyzer;
        _localCryptContainerCreator = localCryptContainerCreator;
        _syncDataStoreContainer = syncDataStore;
        _syncIndependentLocalPathService = syncIndependentLocalPathService;
        _currentUserUpdater = currentUserUpdater;
        _userKeyManager = userKeyManager;
        _subscriptionService = subscriptionService;
        _containerDeletionInfoCreator = containerDeletionInfoCreator;
        _logger = logger;
        _syncDbConnectionManager = syncDbConnectionManager;
        _classicSyncRunRootDataFactory = classicSyncRunRootDataFactory;
        _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
    }

    public void UpdateUserData()
    {
        _currentUserUpdater.UpdateCurrentUser();
    }

    public void ReloadUserKeyData()
    {
        _userKeyManager.ReloadUserKeyData();
    }

    public void StartSync()
    {
        _syncStateMachine.Start();
    }

    public List<SyncErrorItem> GetErrorsToNotify()
    {
        return _syncErrorController.GetErrorsToNotify();
    }

    public void SuspendSync()
    {
        _syncStateMachine.Suspend();
    }

    public void ContinueSync()
    {
        _syncStateMachine.Continue();
    }

    /// <summary>
    /// Blocks the calling IPC thread until the asynchronous disabler finishes or its 16-second
    /// limit passes, and passes RunAsync's bool straight back to the app.
    /// </summary>
    public bool DisableSync()
    {
        return _asyncSyncStateMachineControlFactory.AsyncDisabler()
            .RunAsync(_syncStateMachine, TimeSpan.FromSeconds(16)).GetAwaiter().GetResult();
    }

    public void EnableSync()
    {
        _syncStateMachine.Enable();
    }

    public void PauseSync()
    {
        _syncStateMachine.Pause();
    }

    /// <summary>
    /// Reads the transfer info from the session current at call time, with no copy made here.
    /// </summary>
    public SyncTransferInfo GetSyncTransferInfo()
    {
        return _syncStateMachine.Session.SyncTransferInfo;
    }

    /// <summary>
    /// The six CanShow methods form three pairs over the same status check: the plain variant
    /// excludes crypt elements and the ForCrypt variant requires them, so for any path at most one
    /// method of each pair returns true.
    /// </summary>
    public bool CanShowToSyncIcon(string path)
    {
        return _overlayIconStatusAnalyzer.ShouldShowToSyncIcon(path) && !_overlayIconStatusAnalyzer.IsCryptElement(path);
    }

    public bool CanShowToSyncIconForCrypt(string path)
    {
        return _overlayIconStatusAnalyzer.ShouldShowToSyncIcon(path) && _overlayIconStatusAnalyzer.IsCryptElement(path);
    }

    public bool CanShowInSyncIcon(string path)
    {
        return _overlayIconStatusAnalyzer.ShouldShowInSyncIcon(path) && !_overlayIconStatusAnalyzer.IsCryptElement(path);
    }

    public bool CanShowInSyncIconForCrypt(string path)
    {
        return _overlayIconStatusAnalyzer.ShouldShowInSyncIcon(path) && _overlayIconStatusAnalyzer.IsCryptElement(path);
    }

    public bool CanShowFailedIcon(string path)
    {
        return _overlayIconStatusAnalyzer.ShouldShowFailedIcon(path) && !_overlayIconStatusAnalyzer.IsCryptElement(path);
    }

    public bool CanShowFailedIconForCrypt(string path)
    {
        return _overlayIconStatusAnalyzer.ShouldShowFailedIcon(path) && _overlayIconStatusAnalyzer.IsCryptElement(path);
    }
    
    /// <summary>
    /// A PathMappingException becomes a result carrying its message, so the app gets an answer
    /// instead of a service fault; other exception types still propagate. Succeeded is set only on
    /// the success branch and left at its default otherwise.
    /// </summary>
    public L2RPathMappingResult L2RPathMapping(string path)
    {
        try
        {
            var apiPath = _l2RPathMapper.Map(path);
            return new L2RPathMappingResult
            {
                ApiPath = apiPath,
                Succeeded = true
            };
        }
        catch (PathMappingException e)
        {
            return new L2RPathMappingResult { ErrorMessage = e.Message };
        }
    }

    public bool IsCryptElement(string path)
    {
        return _overlayIconStatusAnalyzer.IsCryptElement(path);
    }

    public bool IsMemberFailed(string path)
    {
        return _memberSyncStatusAnalyzer.IsMemberFailed(path);
    }

    public ShareMember? GetShareMemberByPath(string path)
    {
        return _shareMemberProvider.GetShareMember(path);
    }

    public bool CanCreateCryptContainer(string folderPath)
    {
        return _cryptContainerPathAnalyzer.CanCreateCryptContainer(folderPath);
    }

    /// <summary>
    /// Chooses between adding a folder inside a crypt container and creating a whole new container,
    /// based on whether the parent path already lies in one. Only the new-container branch uses
    /// openExplorer. Example: parent C:\Sync\Vault inside a container and name Docs gives
    /// CreateCryptFolder("C:\Sync\Vault\Docs"). A PathTooLongException raised anywhere in the try
    /// block gives false, and any other exception propagates.
    /// </summary>
    public bool CreateCryptDirectory(string cryptFolderParentPath, string cryptFolderName, bool openExplorer)
    {
        try
        {
            var cryptFolderPath = Path.Combine(cryptFolderParentPath, cryptFolderName);

            if (_cryptContainerPathAnalyzer.PathIsInExistingCryptContainer(cryptFolderParentPath))
            {
                _localCryptContainerCreator.CreateCryptFolder(cryptFolderPath);
            }

            else
            {
                _localCryptContainerCreator.CreateNewContainer(cryptFolderPath, openExplorer);
            }

            return true;
        }
        catch (PathTooLongException)
        {
            return false;
        }
    }

    public string? GetLocalPathByLocalMemberId(long localMemberId)
    {
        return _syncIndependentLocalPathService.GetLocalPath(localMemberId);
    }

    public byte[]? GetEncryptedBytesFor(long keyId)
    {
        // The null-conditional below turns a missing entry into a null result instead of an
        // exception.
        var dataStoreEntry = _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.FindLocalById(keyId));
        return dataStoreEntry?.EncryptedBytes;
    }

    /// <summary>
    /// Uses two separate main-store calls, first resolving the parent by pid and then looking for a
    /// child with the given name under it. The folder counts as synced exactly when the child
    /// lookup returns an entry.
    /// </summary>
    public bool IsCameraUploadFolderSynched(string parentPid, string childName)
    {
        var parent = _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.FindLocalByPid(parentPid));

        var cameraUploadFolder = _syncDataStoreContainer.ExecuteOnMainStore(sds =>
            sds.GetByParentAndName(parent, childName));
        return cameraUploadFolder != null;
    }

    public void DeleteAllCryptMemberAndInvalidateParentChashes()
    {
        (_syncDataStoreContainer as ISyncDataStore).DeleteAllCryptMemberAndInvalidateParentChashes();
    }

    /// <summary>
    /// Goes from the local member at the path to the cloud member sharing its pid, and returns the
    /// name recorded on the cloud side.
    /// </summary>
    public string RetrieveOldName(string localPath)
    {
        var localMember = _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.GetEntryByPathFromMain(localPath));
        var cloudMember = _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.FindCloudByPid(localMember.Pid));

        return cloudMember.Name;
    }

    /// <summary>
    /// The order matters: every luid is reset first, then only the ids listed in the dictionary get
    /// a new one, so any member missing from the map ends up with no luid. Each step runs in its
    /// own main-store call.
    /// </summary>
    public void UpdateLuidsAfterCopy(Dictionary<long, string> idToNewLuid)
    {
        _syncDataStoreContainer.ExecuteOnMainStore(sds => { sds.ResetAllLuids(); });

        _syncDataStoreContainer.ExecuteOnMainStore(sds => { sds.UpdateLuidsFromIds(idToNewLuid); });
    }

    /// <summary>
    /// A null member maps to Succeeded false with Id left unset; the lookup itself is logged
    /// through Supervise.
    /// </summary>
    public SyncDataStoreIdRequestResponse FindLocalMemberIdByLuid(string oldLuid)
    {
        var member = Supervise(() =>
            _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.FindLocalByLuid(oldLuid)));
        
            
        if (member != null)
        {
            return new SyncDataStoreIdRequestResponse
            {
                Id = member.Id,
                Succeeded = true
            };
        }

        return new SyncDataStoreIdRequestResponse
        {
            Succeeded = false
        };
    }

    public void RebuildSyncDataStore()
    {
        Supervise(() =>
        {
            // Reloads the main store's member graph from fresh root data built by the classic
            // sync-run factory.
            _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.ReloadMemberGraph(_classicSyncRunRootDataFactory.CreateForSyncDataStoreReload()));
        });
    }

    /// <summary>
    /// Returns the same list instance it received, after persisting it inside a logged main-store
    /// call.
    /// </summary>
    public List<SubscriptionInfo> PersistOnDemandMember(List<SubscriptionInfo> updatedSubscriptions)
    {
        Supervise(() =>
        {
            _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.PersistOnDemandMember(updatedSubscriptions));
        });
        return updatedSubscriptions;
    }

    public SubscriptionType FindLocalMemberSubscriptionByPid(string pid)
    {
        // Both an unknown pid and a member with no subscription type are reported as Checked.
        return Supervise(() =>
            _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.FindLocalByPid(pid)?.SubscriptionType) ??
            SubscriptionType.Checked);
    }

    /// <summary>
    /// Keeps only folder children and casts them to LocalMember; Cast throws InvalidCastException
    /// if a folder entry is of another type. This lookup is not wrapped in Supervise.
    /// </summary>
    public SyncDataStoreLocalChildrenByIdRequestResponse GetLocalChildrenById(long localMemberId)
    {
        var members = _syncDataStoreContainer
            .ExecuteOnMainStore(sds => sds.GetLocalChildrenById(localMemberId))
            .Where(lc => lc.IsFolder)
            .Cast<LocalMember>().ToList();

        return new SyncDataStoreLocalChildrenByIdRequestResponse
        {
            Members = members
        };
    }

    public Subscription? GetByPid(string pid)
    {
        // The explicit nameof passes the same name CallerMemberName would supply.
        return Supervise(() => _subscriptionService.GetByPid(pid), nameof(GetByPid));
    }

    public Subscription? GetByLocalMemberId(long localMemberId)
    {
        return Supervise(() => _subscriptionService.GetByLocalMemberId(localMemberId), nameof(GetByLocalMemberId));
    }

    /// <summary>
    /// An unknown id gives a response whose LocalMember is null; no failure flag is set.
    /// </summary>
    public SyncDataStoreLocalMemberByIdRequestResponse GetLocalMemberById(long localMemberId)
    {
        var member = Supervise(() => _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.FindLocalById(localMemberId))
            , nameof(GetLocalMemberById));

        return new SyncDataStoreLocalMemberByIdRequestResponse
        {
            LocalMember = member
        };
    }

    public SyncDataStoreLocalMemberByPidRequestResponse GetLocalMemberByPid(string localMemberPid)
    {
        var member = Supervise(() => _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.FindLocalByPid(localMemberPid))
            , nameof(GetLocalMemberByPid));

        return new SyncDataStoreLocalMemberByPidRequestResponse
        {
            LocalMember = member
        };
    }

    /// <summary>
    /// Takes the sync folder of each store and flattens the deletion infos for unsynced crypt
    /// containers from all of them into one list.
    /// </summary>
    public List<ContainerDeletionInfo> GetUnsyncedCryptContainerInfo()
    {
        return Supervise(() =>
            _syncDataStoreContainer.ExecuteOnAllStores(sds => sds.SyncFolder)
                .SelectMany(s => _containerDeletionInfoCreator.CreateUnsyncedContainerDeletionInfo(s)).ToList());
    }

    public void DisposeSyncDb()
    {
        ((IDisposable)_syncDbConnectionManager).Dispose();
    }

    /// <summary>
    /// Blocks until the store for this luid has been removed.
    /// </summary>
    public void UninitializeMultifolderSds(string luid)
    {
        _multifolderFeatureSyncContext.RemoveMultifolderSds(luid).GetAwaiter().GetResult();
    }

    /// <summary>
    /// The store is added first, then its root gets a checked subscription, and finally the main
    /// store's root checksum is invalidated persistently.
    /// </summary>
    public void InitializeMultifolderSds(string luid, ApiMember apiMember)
    {
        var multifolderSds = _multifolderFeatureSyncContext.AddMultifolderSds(luid, apiMember);
        
        _subscriptionService.CreateNewCheckedSubscriptionForCurrentMember((LocalMember) multifolderSds);
        _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.InvalidateRootCHashPersistent());
    }

    public void InvalidateRootCHash()
    {
        _syncDataStoreContainer.ExecuteOnMainStore(sds => sds.InvalidateRootCHashPersistent());
    }

    public bool HasLocalMainRoot()
    {
        return _multifolderFeatureSyncContext.HasLocalMainRoot();
    }

    /// <summary>
    /// Copies only the root's id, pid, subscription type and name into the response.
    /// </summary>
    public SyncDataStoreLocalRootRequestResponse MainStoreLocalRoot()
    {
        var localRoot = _multifolderFeatureSyncContext.MainStoreLocalRoot();
        return new SyncDataStoreLocalRootRequestResponse(localRoot.Id, localRoot.Pid, localRoot.SubscriptionType,
            localRoot.Name);
    }

    /// <summary>
    /// Keeps only folder children and pairs each one with its local path in the main store.
    /// </summary>
    public SyncDataStoreLocalChildrenWithPathByIdRequestResponse MainStoreLocalChildDirectoriesById(long parentId)
    {
        return new SyncDataStoreLocalChildrenWithPathByIdRequestResponse(
            _multifolderFeatureSyncContext.MainStoreLocalChildrenById(parentId)
                .Where(lc => lc.IsFolder)
                .Select(lm => new LocalMemberWithPath((LocalMember)lm, _multifolderFeatureSyncContext.LocalPathInMainStore(lm))).ToList());
    }

    public long GetMultifolderSize(string luid)
    {
        // An unknown luid, where the root is null, reports a size of 0.
        return _multifolderFeatureSyncContext.MultiFolderRoot(luid)?.Size ?? 0;
    }

    public void InitializeMultifolder()
    {
        _multifolderFeatureSyncContext.InitializeMultifolders().GetAwaiter().GetResult();
    }

    public string GetSafetyFolderPath(string folderPath)
    {
        return _multifolderFeatureSyncContext.SafetyFolderName(folderPath);
    }

    public bool HasUnsyncedChanges(string folderPath)
    {
        return _multifolderFeatureSyncContext.HasUnsyncedChanges(folderPath);
    }

    /// <summary>
    /// Logs "&lt;caller&gt; called" before the action and "&lt;caller&gt; returned" after it, with
    /// CallerMemberName filling in the name when none is passed. If the action throws, only the
    /// first line is written and the exception propagates unchanged.
    /// </summary>
    private void Supervise(Action action, [CallerMemberName] string callerMemberName = null)
    {
        _logger.Info($"{callerMemberName} called");
        action.Invoke();
        _logger.Info($"{callerMemberName} returned");
    }

    /// <summary>
    /// Same logging as the void overload, returning the function's result.
    /// </summary>
    private T Supervise<T>(Func<T> func, [CallerMemberName] string callerMemberName = null)
    {
        _logger.Info($"{callerMemberName} called");
        var ret = func.Invoke();
        _logger.Info($"{callerMemberName} returned");
        return ret;
    }
}

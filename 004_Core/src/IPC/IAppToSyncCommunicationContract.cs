/*
 * Declares the WCF contract that the app process calls on the sync process. The [ServiceContract]
 * attribute exposes the interface, and each [OperationContract] method becomes one request-reply
 * operation on the channel. The operations cover sync lifecycle control, per-path queries for
 * overlay icons and crypt elements, and reads and upkeep of the sync data store and multifolder
 * entries. Arguments and results are serialized across the process boundary, so a caller works on
 * copies rather than shared objects. Every parameter and return type must be serializable by WCF.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Core.Models;
using Core.Sync;

namespace Core.IPC
{
    /// <summary>
    /// Communication contract for Server to Sync Service
    /// </summary>
    [ServiceContract]
    [ContractBehavior]
    public interface IAppToSyncCommunicationContract
    {
        [OperationContract]
        void UpdateUserData();

        [OperationContract]
        void ReloadUserKeyData();

        [OperationContract]
        void StartSync();

        [OperationContract]
        List<SyncErrorItem> GetErrorsToNotify();

        [OperationContract]
        void SuspendSync();

        [OperationContract]
        void ContinueSync();

        /// <summary>
        /// DisableSync is the only lifecycle operation in this group with a result; the others
        /// return void, so its bool is the only feedback a caller gets from them.
        /// </summary>
        [OperationContract]
        bool DisableSync();

        [OperationContract]
        void EnableSync();

        [OperationContract]
        void PauseSync();

        [OperationContract]
        SyncTransferInfo GetSyncTransferInfo();

        /// <summary>
        /// The icon queries come in pairs, a plain variant and a ForCrypt variant. Each takes one
        /// path and returns one bool, so refreshing icons for many paths costs one round trip per
        /// path.
        /// </summary>
        [OperationContract]
        bool CanShowToSyncIcon(string path);
        [OperationContract]
        bool CanShowToSyncIconForCrypt(string path);

        [OperationContract]
        bool CanShowInSyncIcon(string path);
        [OperationContract]
        bool CanShowInSyncIconForCrypt(string path);

        [OperationContract]
        bool CanShowFailedIcon(string path);
        [OperationContract]
        bool CanShowFailedIconForCrypt(string path);
        [OperationContract]
        L2RPathMappingResult L2RPathMapping(string path);

        [OperationContract]
        bool IsCryptElement(string path);

        [OperationContract]
        bool IsMemberFailed(string path);

        [OperationContract]
        ShareMember GetShareMemberByPath(string path);

        [OperationContract]
        bool CanCreateCryptContainer(string folderPath);

        [OperationContract]
        bool CreateCryptDirectory(string cryptFolderParentPath, string cryptFolderName, bool openExplorer);

        [OperationContract]
        string GetLocalPathByLocalMemberId(long localMemberId);

        [OperationContract]
        byte[] GetEncryptedBytesFor(long keyId);

        [OperationContract]
        bool IsCameraUploadFolderSynched(string parentPid, string childName);


        // Initial Sync Consistency

        [OperationContract]
        void DeleteAllCryptMemberAndInvalidateParentChashes();

        [OperationContract]
        string RetrieveOldName(string localPath);

        /// <summary>
        /// The map is keyed by long member id, and each value is the new luid string, so many
        /// members are updated in one call instead of one round trip each.
        /// </summary>
        [OperationContract]
        void UpdateLuidsAfterCopy(Dictionary<long, string> idToNewLuid);

        [OperationContract]
        SyncDataStoreIdRequestResponse FindLocalMemberIdByLuid(string oldLuid);

        [OperationContract]
        void RebuildSyncDataStore();

        /// <summary>
        /// Takes a list of SubscriptionInfo and returns a list of the same type. The returned list
        /// is a deserialized copy, so callers must use it; their input objects are not changed by
        /// the call.
        /// </summary>
        [OperationContract]
        List<SubscriptionInfo> PersistOnDemandMember(List<SubscriptionInfo> updatedSubscriptions);

        [OperationContract]
        Common.Enumerations.SubscriptionType FindLocalMemberSubscriptionByPid(string pid);

        [OperationContract]
        SyncDataStoreLocalChildrenByIdRequestResponse GetLocalChildrenById(long localMemberId);

        [OperationContract]
        Common.DB.Models.Subscription GetByPid(string pid);

        [OperationContract]
        Common.DB.Models.Subscription GetByLocalMemberId(long localMemberId);

        [OperationContract]
        SyncDataStoreLocalMemberByIdRequestResponse GetLocalMemberById(long localMemberId);

        [OperationContract]
        SyncDataStoreLocalMemberByPidRequestResponse GetLocalMemberByPid(string localMemberPid);

        [OperationContract]
        List<ContainerDeletionInfo> GetUnsyncedCryptContainerInfo();
        [OperationContract]
        void DisposeSyncDb();

        [OperationContract]
        void UninitializeMultifolderSds(string luid);

        [OperationContract]
        void InitializeMultifolderSds(string luid, Common.DB.Models.ApiMember apiMember);

        [OperationContract]
        void InvalidateRootCHash();

        [OperationContract]
        bool HasLocalMainRoot();

        [OperationContract]
        SyncDataStoreLocalRootRequestResponse MainStoreLocalRoot();

        [OperationContract]
        SyncDataStoreLocalChildrenWithPathByIdRequestResponse MainStoreLocalChildDirectoriesById(
            long parentId);

        [OperationContract]
        long GetMultifolderSize(string luid);

        [OperationContract]
        void InitializeMultifolder();

        [OperationContract]
        string GetSafetyFolderPath(string folderPath);

        [OperationContract]
        bool HasUnsyncedChanges(string folderPath);
    }
}

/*
 * Factory that hands out one strategy object per sync operation, chosen from the member passed in.
 * An ApiMember selects the strategies for persisting, local file creation, remote deletion,
 * metadata sync and pid rebuild; a LocalMember selects the rest. Folder creation and both
 * local-member update getters also take a path.
 */
using System.Security.AccessControl;
using AutoMapper;
using Common.DB.Models;
using Common.DB.Repositories;
using Common.Infrastructure;
using Core.Common;
using Core.IO;
using FileAttributes = Common.FileAttributes;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.Synchronization;
using Sync.Synchronization.Crypt;
using Sync.Synchronization.SyncEngine;
using UICommon.Services;
using CoreCommon = Core.Common;

namespace Sync.SyncTemplates
{
    public interface ISyncStrategyFactory
    {
        Sync.Crypt.IPersistMemberStrategy GetPersistMemberStrategy(ApiMember apiMember);
        ICreateFolderRemotelyStrategy GetCreateFolderRemotelyStrategy(LocalMember localMember, string localPath);
        ICreateFileLocally GetCreateFileLocally(ApiMember apiMember);
        IRenameMoveRemotelyStrategy GetRenameMoveRemotelyStrategy(LocalMember localMember);
        IRenameMoveLocalMemberStrategy GetRenameMoveLocalMemberStrategy(LocalMember localMember);
        ICreateFileRemotelyTemplate GetCreateFileRemotelyTemplate(LocalMember localMember);
        IDeleteRemotelyStrategy GetDeleteRemotelyStrategy(ApiMember apiMember);
        IDeleteLocallyStrategy GetDeleteLocallyStrategy(LocalMember localMember);
        IUpdateFileRemotelyStrategy GetUpdateFileRemotelyStrategy(LocalMember localMember);
        /// <summary>
        /// Paired with GetR2LModifyFileStrategy below; both choose from the LocalMember alone.
        /// </summary>
        IR2LModifyR2LInterruptedCreateFileStrategy GetR2LModifyR2LInterruptedCreateFileStrategy(LocalMember localMember);
        IR2LModifyFileStrategy GetR2LModifyFileStrategy(LocalMember localMember);
        /// <summary>
        /// This getter and the next take the same arguments but return different interfaces, so the
        /// caller picks the variant by which getter it calls.
        /// </summary>
        IUpdateLocalMemberStrategy GetUpdateLocalMemberStrategy(LocalMember localMember, string path);
        IMasterUpdateLocalMemberStrategy GetMasterUpdateLocalMemberStrategy(LocalMember localMember, string path);
        ISyncMetadataStrategy GetSyncMetadataStrategy(ApiMember apiMember);
        IHandlePidRebuildStrategy GetHandlePidRebuildStrategy(ApiMember apiMember);
    }
}

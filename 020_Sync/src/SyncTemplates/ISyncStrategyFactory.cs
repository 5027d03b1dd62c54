/*
 * Declares one lookup per sync operation, each returning the strategy object for that operation.
 * The operations cover remote and local creation, rename or move, delete, updates, metadata sync
 * and Pid rebuild. The strategy is chosen from the given ApiMember or LocalMember.
 * SyncStrategyFactory implements these lookups by classifying the member and resolving the
 * matching plain, crypt, container or team-folder class.
 */
using Common.DB.Models;
using Sync.Crypt;

namespace Sync.SyncTemplates
{
    public interface ISyncStrategyFactory
    {
        IPersistMemberStrategy GetPersistMemberStrategy(ApiMember apiMember);
        ICreateFolderRemotelyStrategy GetCreateFolderRemotelyStrategy(LocalMember localMember, string localPath);
        IRenameMoveRemotelyStrategy GetRenameMoveRemotelyStrategy(LocalMember localMember);
        IRenameMoveLocalMemberStrategy GetRenameMoveLocalMemberStrategy(LocalMember localMember);
        ICreateFileRemotelyTemplate GetCreateFileRemotelyTemplate(LocalMember localMember);
        IDeleteRemotelyStrategy GetDeleteRemotelyStrategy(ApiMember apiMember);
        IDeleteLocallyStrategy GetDeleteLocallyStrategy(LocalMember localMember);
        ICreateFileLocally GetCreateFileLocally(ApiMember apiMember);
        IUpdateFileRemotelyStrategy GetUpdateFileRemotelyStrategy(LocalMember localMember);
        IR2LModifyR2LInterruptedCreateFileStrategy GetR2LModifyR2LInterruptedCreateFileStrategy(LocalMember localMember);
        IR2LModifyFileStrategy GetR2LModifyFileStrategy(LocalMember localMember);
        /// <summary>
        /// The path matters only for a crypt container: the factory copies it into that strategy's
        /// ContainerPath and ignores it otherwise.
        /// </summary>
        IUpdateLocalMemberStrategy GetUpdateLocalMemberStrategy(LocalMember localMember, string path);
        IMasterUpdateLocalMemberStrategy GetMasterUpdateLocalMemberStrategy(LocalMember localMember, string path);
        ISyncMetadataStrategy GetSyncMetadataStrategy(ApiMember apiMember);
        IHandlePidRebuildStrategy GetHandlePidRebuildStrategy(ApiMember apiMember);
    }
}

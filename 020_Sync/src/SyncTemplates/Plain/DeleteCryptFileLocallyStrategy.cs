/*
 * Applies a remote deletion of an encrypted file to the local disk. It reuses the inherited
 * DeleteFile rules: an orphan is skipped, an unchanged file goes to the recycle bin, and a changed
 * file is kept and a new sync pass is requested. It then removes the records through the
 * crypt-specific data store call.
 */
using Common.DB.Models;
using Common.Logging;
using Core.Services;
using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain
{
    public class DeleteCryptFileLocallyStrategy : DeletePlainFileLocallyStrategy, IDeleteLocallyStrategy
    {
        private readonly ISyncDataStore syncDataStore;

        public DeleteCryptFileLocallyStrategy(ISafeIoService safeIoService, ISyncStateMachine syncStateMachine, ILogger logger, ISyncDataStore syncDataStore)
            : base(safeIoService, syncStateMachine, logger, syncDataStore)
        { this.syncDataStore = syncDataStore; }

        public void Delete(LocalMember localMember, string localMemberPath)
        {
            Logger.Info($"R2LDelete crypt file '{localMember.Name}', Pid: '{localMember.Pid}'");
            CloudMember cloudMember = syncDataStore.FindCloudByPid(localMember.Pid);
            DeleteFile(localMember, cloudMember, localMemberPath);
            // This runs after DeleteFile returns, even if DeleteFile left the file on disk. If the
            // move to the recycle bin throws, this line is not reached and the records stay.
            syncDataStore.R2LDeleteCryptFile(localMember);
        }
    }
}

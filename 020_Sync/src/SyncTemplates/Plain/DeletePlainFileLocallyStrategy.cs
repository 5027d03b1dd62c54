/*
 * Applies a remote file deletion to the local disk. Delete looks up the file's cloud record, lets
 * DeleteFile decide what happens on disk, and then removes the records. DeleteFile is protected,
 * so the crypt subclass applies the same disk rules with its own record removal. A file without a
 * Luid is left alone, an unchanged file goes to the recycle bin, and a changed file is kept and
 * another sync pass is requested.
 */
using Common.DB.Models;
using Common.Exceptions;
using Common.Logging;
using Core.Services;
using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain
{
    public class DeletePlainFileLocallyStrategy : IDeleteLocallyStrategy
    {
        private readonly ISafeIoService _safeIoService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStateMachine _syncStateMachine;
        /// <summary>
        /// Protected so that the crypt subclass can log through it.
        /// </summary>
        protected readonly ILogger Logger;

        public DeletePlainFileLocallyStrategy(
            ISafeIoService safeIoService,
            ISyncStateMachine syncStateMachine,
            ILogger logger,
            ISyncDataStore syncDataStore)
        {
            _safeIoService = safeIoService;
            _syncStateMachine = syncStateMachine;
            Logger = logger;
            _syncDataStore = syncDataStore;
        }

        public void Delete(LocalMember localMember, string localMemberPath)
        {
            Logger.Info($"R2LDelete plain file '{localMember.Name}', Pid: '{localMember.Pid}'");

            CloudMember cloudMember = _syncDataStore.FindCloudByPid(localMember.Pid);
            DeleteFile(localMember, cloudMember, localMemberPath);
            // Runs whether DeleteFile moved, skipped or kept the file, but not after DeleteFile
            // throws.
            _syncDataStore.R2LDeletePlainFile(localMember);
        }

        protected void DeleteFile(LocalMember localMember, CloudMember cloudMember,
            string localPath)
        {
            // The orphan check comes first, so a member with a null Luid is skipped on disk even
            // when its hashes match.
            if (IsOrphanedInSyncDb(localMember))
            {
                Logger.Info($"R2LDelete skipped for '{localMember.Name}', Pid: '{localMember.Pid}', because it was orphaned in sync.db");
            }
            else if (CanMoveToRecycleBin(localMember, cloudMember))
            {
                MoveToRecycleBin(localPath);
            }
            else
            {
                Logger.Info($"R2LDelete skipped for '{localMember.Name}', Pid: '{localMember.Pid}', because it was modified locally");

                // The file stays on disk. Requesting another pass lets a later sync handle the
                // local copy.
                TriggerNewSyncForL2RCreate();
            }
        }

        private static bool IsOrphanedInSyncDb(LocalMember localMember)
        {
            return localMember.Luid == null;
        }

        private void TriggerNewSyncForL2RCreate()
        {
            _syncStateMachine.RunAgain();
        }

        private static bool CanMoveToRecycleBin(LocalMember localMember, CloudMember cloudMember)
        {
            return !HasChangedLocally(localMember, cloudMember);
        }

        private void MoveToRecycleBin(string localPath)
        {
            if (TryMoveToRecycleBin(localPath))
            {
                return;
            }

            // The throw stops Delete before R2LDeletePlainFile runs, so the records stay.
            throw new DeleteFailedException("DeleteFile: File could not be deleted", localPath);
        }

        private bool TryMoveToRecycleBin(string path)
        {
            // A missing file counts as success.
            return !_safeIoService.FileExists(path) || _safeIoService.TryMoveToRecycleBin(path);
        }

        private static bool HasChangedLocally(LocalMember localMember, CloudMember cloudMember)
        {
            // Unlike the folder strategy, a null local hash against a non-null cloud hash counts
            // as changed here, so such a file is kept.
            return cloudMember == null ||
                   cloudMember.Chash != localMember.Chash;
        }
    }
}

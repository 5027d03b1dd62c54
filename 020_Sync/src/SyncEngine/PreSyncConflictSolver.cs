/*
 * Renames a local item to a time-stamped conflict name on disk before syncing, without changing
 * any stored member record. The new name reaches the caller through the ref parameter. It is
 * assigned before the move, so the caller holds it even if the move throws
 * ConflictSolvingException.
 */
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Sync.Persistence;
using Sync.Services;

namespace Sync.SyncEngine
{
    public class PreSyncConflictSolver : BaseConflictSolver, IPreSyncConflictSolver
    {
        public PreSyncConflictSolver(
            IFile file,
            IDirectory directory,
            IDateTimeFactory dateTimeFactory,
            ILogger logger,
            ILocalPathService localPathService,
            ISyncDataStore syncDataStore,
            IPath path
        )
            : base(file, directory, dateTimeFactory, logger, localPathService, syncDataStore, path) { }

        public void RenameNameToConflict(LocalMember localMember, ref string? conflictName)
        {
            conflictName = GetConflictingName(localMember.Name);
            var localPath = LocalPathService.GetLocalPath(localMember);
            RenameOnFileSystem(localPath, localMember.IsFolder, conflictName);
        }
    }
}

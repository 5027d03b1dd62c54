/*
 * Carries out the local side of adding a multifolder. It records the folder in the multifolder
 * database under a luid derived from its path, registers it with the sync side, locks it, and
 * protects or removes an older local folder that conflicts with it. Initialize and
 * CreateDatabaseEntry share the same database add and lock. CreateSafetyCopy and TrySolveConflict
 * check the path first and return early when there is nothing to act on.
 */
using App.Core.IPC;
using Common.DB.Models;
using Common.Logging;
using Core.IPC;
using Core.Services;
using MultifolderFeature.Common.DataAccess;
using MultifolderFeature.FolderLocking;

namespace MultifolderFeature
{
    public class MultifolderLocally : IMultifolderLocally
    {
        private readonly IMultifolderDataAccessFactory _multifolderDataAccess;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ILuidFactory _luidFactory;
        private readonly IMultifolderLocalStructure _multifolderLocalStructure;
        private readonly ISafeIoService _safeIoService;
        private readonly ILogger _logger;

        public MultifolderLocally(
            IMultifolderDataAccessFactory multifolderDataAccess,
            IAppToSyncCommunicator appToSyncCommunicator,
            ILuidFactory luidFactory,
            IMultifolderLocalStructure multifolderLocalStructure,
            ISafeIoService safeIoService,
            ILogger logger)
        {
            _multifolderDataAccess = multifolderDataAccess;
            _appToSyncCommunicator = appToSyncCommunicator;
            _luidFactory = luidFactory;
            _multifolderLocalStructure = multifolderLocalStructure;
            _safeIoService = safeIoService;
            _logger = logger;
        }

        public void Initialize(string folderPath, ApiMember apiMember)
        {
            string luid = _luidFactory.GetLuidByPath(folderPath);
            // Add builds the database operation and Execute runs it.
            _multifolderDataAccess.Add(luid, folderPath, apiMember.Name).Execute();
            // Sync is initialized after the database row exists, using the same luid.
            _appToSyncCommunicator.InitializeMultifolderSds(luid, apiMember);
            _logger.Info($"Initialize multifolder: {folderPath}");
            _multifolderLocalStructure.LockSingleMultifolder(folderPath);
        }

        public void CreateDatabaseEntry(string folderPath, ApiMember apiMember)
        {
            string luid = _luidFactory.GetLuidByPath(folderPath);
            _multifolderLocalStructure.LockSingleMultifolder(folderPath);
            _multifolderDataAccess.Add(luid, folderPath, apiMember.Name).Execute();
        }

        /// <summary>
        /// Only a non-empty, existing folder with unsynced changes is preserved; otherwise nothing
        /// happens.
        /// </summary>
        public void CreateSafetyCopy(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }

            if (!_safeIoService.DirectoryExists(folderPath))
            {
                return;
            }

            if (!_appToSyncCommunicator.HasUnsyncedChanges(folderPath))
            {
                return;
            }

            var safetyPath = _appToSyncCommunicator.GetSafetyFolderPath(folderPath);
            // Moving is tried first, and if it returns false the folder is copied instead, leaving
            // the original in place. A failed copy is only logged and not reported to the caller.
            var result = _safeIoService.MoveFolder(folderPath, safetyPath);

            if (!result)
            {
                result = _safeIoService.CopyFolder(folderPath, safetyPath);
            }

            _logger.Info($"CreateSafetyCopy: {folderPath} -> {safetyPath}: {result}");
        }

        /// <summary>
        /// Returns true when there is nothing to remove: no local-folder conflict, an empty path or
        /// a missing directory. Otherwise it returns the result of moving the conflicting folder to
        /// the recycle bin.
        /// </summary>
        public bool TrySolveConflict(MultifolderAddConflictResult conflictResult)
        {
            if (!conflictResult.IsConflictWithLocalFolder)
            {
                return true;
            }

            if (string.IsNullOrEmpty(conflictResult.ConflictingLocalPath))
            {
                return true;
            }

            if (!_safeIoService.DirectoryExists(conflictResult.ConflictingLocalPath))
            {
                return true;
            }

            _logger.Info($"TrySolveConflict: {conflictResult.ConflictingLocalPath}");

            return _safeIoService.TryMoveToRecycleBin(conflictResult.ConflictingLocalPath);
        }
    }
}

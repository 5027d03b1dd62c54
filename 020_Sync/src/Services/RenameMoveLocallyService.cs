/*
 * Applies a remote rename or move of an item to the local file system and the sync records.
 * RenameMove wraps the work so that each failure becomes a Failed SyncOperationResult, most of
 * them also recorded against the old local path. RenameMoveInternal runs conflict handling, the
 * file system move, the metadata update, container ini cleanup and parent hash invalidation, in
 * that order. A success result only marks the member modified.
 */
using Common.DB.Models;
using Common.Enumerations;
using Common.Extensions;
using Common.Logging;
using Core.Crypt;
using Core.Extensions;
using Core.Utils;
using Sync.Persistence;
using Sync.SyncEngine;
using Sync.Synchronization;
using Sync.SyncTemplates;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Sync.Services
{
    public class RenameMoveLocallyService : IRenameMoveLocallyService
    {
        private readonly IFileService _fileService;
        private readonly IHashInvalidationRules _hashInvalidationRules;
        private readonly ILocalContainerIni _localContainerIni;
        private readonly ILocalPathService _localPathService;
        private readonly ILogger _logger;
        private readonly IR2LConflictHandler _r2LConflictHandler;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncErrorController _syncErrorController;
        private readonly ISyncStrategyFactory _syncStrategyFactory;

        public RenameMoveLocallyService(IR2LConflictHandler r2LConflictHandler, ILocalPathService localPathService,
            ISyncStrategyFactory syncStrategyFactory, IFileService fileService,
            ISyncErrorController syncErrorController, ILogger logger, IHashInvalidationRules hashInvalidationRules,
            ILocalContainerIni localContainerIni, ISyncDataStore syncDataStore)
        {
            _r2LConflictHandler = r2LConflictHandler;
            _localPathService = localPathService;
            _fileService = fileService;
            _syncStrategyFactory = syncStrategyFactory;
            _syncErrorController = syncErrorController;
            _logger = logger;
            _hashInvalidationRules = hashInvalidationRules;
            _localContainerIni = localContainerIni;
            _syncDataStore = syncDataStore;
        }

        public async Task<SyncOperationResult> RenameMove(SyncPassWorkItem item)
        {
            _logger.Info($"R2LRenameMove element '{item.ApiMember.Name}' ('{item.ApiMember.LocalName}')");

            // The old path is computed before anything moves; a null path becomes an empty string,
            // so error entries still get a value.
            var oldPath = _localPathService.GetLocalPath(item.LocalMember) ?? string.Empty;

            try
            {
                return await RenameMoveInternal(item, oldPath);
            }
            catch (PathTooLongException)
            {
                // PathTooLongException derives from IOException, so it is caught here before the
                // access-denied filter below.
                _logger.Warn(GetWarningForPathTooLong(oldPath, item.ApiMember));
                _syncErrorController.AddByLocalPath(OperationExecutionError.PathTooLong, oldPath);
                return GenerateServiceResultError();
            }
            catch (Synchronization.SyncEngine.SkipMemberException ex)
            {
                // Conflicts left on the file system are only logged; no error entry is added.
                _logger.Info(
                    "R2LRenameMove skipped after conflict handling because there are conflicts on file system.", ex);
                return GenerateServiceResultError();
            }
            catch (IOException ioe) when (ioe.IsAccessDenied())
            {
                // Access-denied IOExceptions and sharing violations are both reported as
                // FileIsLocked; an exception failing both filters falls through to the generic
                // handler.
                _logger.Warn("R2LRenameMove file is in use. Skip.");
                _syncErrorController.AddByLocalPath(OperationExecutionError.FileIsLocked, oldPath);
                return GenerateServiceResultError();
            }
            catch (Exception ex) when (ex.IsSharingViolation())
            {
                _logger.Warn("R2LRenameMove file is in use. Skip.");
                _syncErrorController.AddByLocalPath(OperationExecutionError.FileIsLocked, oldPath);
                return GenerateServiceResultError();
            }
            catch (Exception e)
            {
                // Any other exception is reported as RenameMoveException.
                _logger.Warn("R2LRenameMove failed due to unknown reason. Skip.", e);
                _syncErrorController.AddByLocalPath(OperationExecutionError.RenameMoveException, oldPath);
                return GenerateServiceResultError();
            }
        }

        private async Task<SyncOperationResult> RenameMoveInternal(SyncPassWorkItem item, string oldPath)
        {
            // The old parent is read from the local member's ParentId before the metadata sync
            // runs, and the new parent is found by the remote parent Pid.
            var oldParent = GetOldParent(item);
            var newParent = _syncDataStore.FindLocalByPid(item.ApiMember.ParentPid);
            var newParentId = newParent.Id;
            // Conflict handling runs first; if it throws, nothing is moved and no record changes.
            HandleConflicts(item.ApiMember, newParentId);

            MoveElementOnFileSystem(item.ApiMember, oldPath);

            // Metadata is synced only after the file system move succeeded.
            await SyncMetadata(item, newParentId);

            CleanupContainerIni(item);

            InvalidateParents(oldParent, newParent);

            return GenerateServiceResultSuccess();
        }

        private void CleanupContainerIni(SyncPassWorkItem item)
        {
            // A crypt member that is not a container and still has a valid ini at its new path
            // gets that ini invalidated; a container has its ini reset and saved with its name.
            if (ContainerWasMovedIntoOtherContainer(item))
                _localContainerIni.InvalidateIni(item.ApiMember.LocalPath);

            if (item.ApiMember.IsContainer())
                _localContainerIni.ResetAndSave(item.ApiMember.LocalPath, item.ApiMember.Name);
        }

        private bool ContainerWasMovedIntoOtherContainer(SyncPassWorkItem item)
        {
            return item.ApiMember.IsCryptMember()
                   && !item.ApiMember.IsContainer()
                   && _localContainerIni.ContainsValidIni(item.ApiMember.LocalPath);
        }

        private LocalMember GetOldParent(SyncPassWorkItem item)
        {
            return _syncDataStore.FindLocalById((long)item.LocalMember.ParentId);
        }

        private void InvalidateParents(LocalMember oldParent, LocalMember newParent)
        {
            // Hash rules are applied to both parents, then both are stored in one UpdateAll call.
            _hashInvalidationRules.ChildDeletedFrom(oldParent);
            _hashInvalidationRules.ChildCreatedIn(newParent);

            _syncDataStore.UpdateAll(new List<LocalMember> { oldParent, newParent });
        }

        private void HandleConflicts(ApiMember apiMember, long newLocalParentId)
        {
            _r2LConflictHandler.HandleR2LRenameMove(newLocalParentId, apiMember);
        }

        private void MoveElementOnFileSystem(ApiMember apiMember, string oldPath)
        {
            var newPath = apiMember.LocalPath;
            // The folder flag tells the file service whether it is moving a directory or a file.
            _fileService.Move(oldPath, newPath, apiMember.IsFolder);
        }

        private Task SyncMetadata(SyncPassWorkItem item, long newLocalParentId)
        {
            return _syncStrategyFactory
                .GetSyncMetadataStrategy(item.ApiMember)
                .SyncMetadataForR2LRenameMove(item, newLocalParentId);
        }

        private static SyncOperationResult GenerateServiceResultSuccess()
        {
            // OperationExecutionResult keeps its default value; only IsMemberModified is set.
            return new SyncOperationResult { IsMemberModified = true };
        }

        private static SyncOperationResult GenerateServiceResultError()
        {
            return new SyncOperationResult {
                OperationExecutionResult = OperationExecutionResult.Failed };
        }

        private string GetWarningForPathTooLong(string oldPath, ApiMember apiMember)
        {
            // Puts the old and new paths after a line break.
            return $@"{nameof(RenameMoveLocallyService)}: Path is too long. Skip. {Environment.NewLine}OldPath: {
                    oldPath}NewPath: {apiMember.LocalPath}";
        }
    }
}

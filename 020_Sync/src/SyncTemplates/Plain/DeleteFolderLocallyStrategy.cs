/*
 * Applies a remote deletion of a folder, whether plain, crypt or container, to the local disk and
 * the sync data store. Delete first checks whether the folder is already gone. If it is still
 * there, or if it is crypt, the tree is walked. An unchanged folder is moved to the recycle bin
 * whole, and all records below it are marked. A changed folder is entered child by child:
 * unchanged files go to the recycle bin, while changed files and crypt metafiles stay on disk and
 * lose only their records. Local ids and cloud pids are gathered in two instance lists, which are
 * removed in one data store call before the final success check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Exceptions;
using Common.Logging;
using Core.Crypt;
using Core.Services;
using Core.Utils;
using Sync.Persistence;
using Sync.Persistence.SDSManagement;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain
{
    public class DeleteFolderLocallyStrategy : IDeleteLocallyStrategy
    {
        private readonly ILogger _logger;
        private readonly ISafeIoService _safeIoService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStateMachine _syncStateMachine;
        private readonly ILocalContainerIni _localContainerIni;

        /// <summary>
        /// Cloud pids gathered during one Delete call. They are removed together with the local ids
        /// at the end of Delete.
        /// </summary>
        private List<string> _toBeDeletedCloudMemberPids = new List<string>();

        /// <summary>
        /// Local record ids gathered during one Delete call, alongside the cloud pids.
        /// </summary>
        private List<long> _toBeDeletedLocalMemberIds = new List<long>();

        public DeleteFolderLocallyStrategy(
            ISafeIoService safeIoService,
            ILogger logger,
            ISyncStateMachine syncStateMachine,
            ISyncDataStore syncDataStore,
            ILocalContainerIni localContainerIni)
        {
            _safeIoService = safeIoService;
            _logger = logger;
            _syncStateMachine = syncStateMachine;
            _syncDataStore = syncDataStore;
            _localContainerIni = localContainerIni;
        }

        public void Delete(LocalMember localMember, string localMemberPath)
        {
            _logger.Info(
                $"R2LDelete plain or crypt folder or container '{localMember.Name}', Pid: '{localMember.Pid}'"
            );

            // Both lists are replaced at the start of every call, so ids left over from an earlier
            // call, even one that threw, are not removed again.
            _toBeDeletedLocalMemberIds = new List<long>();
            _toBeDeletedCloudMemberPids = new List<string>();

            // An empty path throws before any record is looked up or collected.
            if (string.IsNullOrEmpty(localMemberPath))
            {
                throw new DeleteFailedException("Could not create target path for " + localMember.Name, "");
            }

            CloudMember cloudMember = _syncDataStore.FindCloudByPid(localMember.Pid);

            // The folder counts as already removed when its directory is missing, or when its name
            // is blank or consists only of backslashes. For example, the name "\" splits into
            // empty parts and counts as not present.
            bool rootFolderRemoved = NotPresentOnFileSystem(localMember, localMemberPath);
            // Children are walked when the folder is still on disk, and also for a crypt folder
            // that is already gone. The result of the walk replaces rootFolderRemoved.
            if (ShouldMarkChildren(localMember, rootFolderRemoved))
            {
                rootFolderRemoved = HandleFolderRemovalRecursively(localMember, cloudMember, localMemberPath);
            }

            // The root's own records are marked only when the folder is gone. Otherwise only the
            // children that were handled lose their records.
            if (rootFolderRemoved)
            {
                MarkRootMemberToBeDeletedFromSyncDataStore(localMember, cloudMember);
            }

            // Records are removed before the exception below, so progress made on the children is
            // persisted even when the root folder stays.
            _syncDataStore.DeleteLocalByIdsAndCloudByPids(_toBeDeletedLocalMemberIds, _toBeDeletedCloudMemberPids);

            if (!rootFolderRemoved)
            {
                throw new DeleteFailedException("Folder could not be deleted completely.", localMemberPath);
            }
        }

        #region fast checks

        /// <summary>
        /// Returns true when the folder still exists, and always for a crypt folder. For example, a
        /// missing plain folder gives false: it is not walked, and Delete marks only the root.
        /// </summary>
        private static bool ShouldMarkChildren(IReadonlyLocalMember localMember, bool notPresentOnFileSystem)
        {
            return !notPresentOnFileSystem || localMember.IsCrypt;
        }

        private bool NotPresentOnFileSystem(IReadonlyBaseMember localMember, string targetDirPath)
        {
            return !_safeIoService.DirectoryExists(targetDirPath) || IsBreakingTargetDirPathName(localMember);
        }

        private static bool IsBreakingTargetDirPathName(IReadonlyBaseMember localMember)
        {
            bool fileInRootDir = IsFileWithOnlyBackslashName(localMember);
            bool nameIsEmpty = string.IsNullOrWhiteSpace(localMember.Name);
            return fileInRootDir || nameIsEmpty;
        }

        private void MarkRootMemberToBeDeletedFromSyncDataStore(BaseModel localMember, BasePidModel cloudMember)
        {
            _toBeDeletedLocalMemberIds.Add(localMember.Id);
            if (cloudMember != null)
            {
                _toBeDeletedCloudMemberPids.Add(cloudMember.Pid);
            }
        }

        /// <summary>
        /// Splitting on backslash gives only empty parts for names such as "" or "\\". A name like
        /// "a\b" has non-empty parts and gives false.
        /// </summary>
        private static bool IsFileWithOnlyBackslashName(IReadonlyBaseMember localMember)
        {
            return localMember.Name.Split('\\')
                .All(string.IsNullOrEmpty);
        }

        #endregion

        #region tree traversal

        /// <summary>
        /// A folder that changed locally is kept and its children are handled one by one. An
        /// unchanged folder goes to the recycle bin whole. The return value tells whether the
        /// folder may be treated as removed.
        /// </summary>
        private bool HandleFolderRemovalRecursively(IReadonlyLocalMember localMember, CloudMember cloudMember,
            string fullLocalFolderPath)
        {
            if (HasChangedLocally(localMember, cloudMember))
            {
                // For a container, a valid ini file is invalidated before the children are
                // handled, even though the folder itself is kept.
                IsContainerRemoveIni(localMember, fullLocalFolderPath);
                return RemoveChildrenSelectively(localMember, fullLocalFolderPath);
            }

            return RemoveFolderCompletely(localMember, fullLocalFolderPath);
        }

        private void IsContainerRemoveIni(IReadonlyBaseMember localMember, string fullLocalFolderPath)
        {
            if (!localMember.IsContainer())
            {
                return;
            }

            if (_localContainerIni.ContainsValidIni(fullLocalFolderPath))
            {
                _localContainerIni.InvalidateIni(fullLocalFolderPath);
            }
        }

        /// <summary>
        /// Every child is handled even after an earlier child fails. Any single failure makes the
        /// result false, and that reports the parent folder as not removed.
        /// </summary>
        private bool RemoveChildrenSelectively(IReadonlyLocalMember localMember, string fullLocalFolderPath)
        {
            List<IReadonlyLocalMember> locals = _syncDataStore.GetLocalChildrenById(localMember.Id);

            bool result = true;
            foreach (IReadonlyLocalMember child in locals)
            {
                if (!HandleChildRemoval(fullLocalFolderPath, child))
                {
                    result = false;
                }
            }

            return result;
        }

        private bool HandleChildRemoval(string fullLocalFolderPath, IReadonlyLocalMember child)
        {
            CloudMember childCloudMember = _syncDataStore.FindCloudByPid(child.Pid);
            // The child's disk path is built from the parent path and the child's stored name.
            string localPath = Path.Combine(fullLocalFolderPath, child.Name);

            if (child.IsFile)
            {
                return DeleteFile(child, childCloudMember, localPath);
            }

            return DeleteFolder(child, childCloudMember, localPath);
        }

        private bool DeleteFolder(IReadonlyLocalMember child, CloudMember childCloudMember,
            string localPath)
        {
            if (HandleFolderRemovalRecursively(child, childCloudMember, localPath))
            {
                DeleteMember(child, childCloudMember);
                return true;
            }

            return false;
        }

        private bool DeleteFile(IReadonlyLocalMember child, CloudMember childCloudMember,
            string localPath)
        {
            // Crypt key and overflow files are never touched on disk here. Only their records are
            // dropped, and they always count as handled.
            if (IsCryptMetafile(child))
            {
                DeleteCryptMetafilesMetadata(child, localPath, childCloudMember);
                return true;
            }

            return TryDeleteMainElement(child, childCloudMember, localPath);
        }

        private bool TryDeleteMainElement(IReadonlyLocalMember child, CloudMember childCloudMember, string localPath)
        {
            // A changed file stays on disk: its records are dropped and another sync pass is
            // requested. It returns true, so it does not block removal of its parent.
            if (HasChangedLocally(child, childCloudMember))
            {
                DeleteMetadataOnly(child, localPath, childCloudMember);
                return true;
            }

            return DeleteMainElement(child, childCloudMember, localPath);
        }

        private bool DeleteMainElement(IReadonlyLocalMember child, CloudMember childCloudMember, string localPath)
        {
            // A file that is already missing counts as moved. Records are marked only after
            // success.
            if (MoveFileToRecycleBinIfExists(localPath))
            {
                _toBeDeletedLocalMemberIds.Add(child.Id);
                if (childCloudMember != null)
                {
                    _toBeDeletedCloudMemberPids.Add(childCloudMember.Pid);
                }

                return true;
            }

            _logger.Error("File '{0}' could not be moved to recycle bin", localPath);
            // False travels up through DeleteFolder and RemoveChildrenSelectively, so every
            // ancestor up to the root reports that it was not removed.
            return false;
        }

        private void DeleteMetadataOnly(IReadonlyLocalMember child, string localPath, CloudMember childCloudMember)
        {
            _logger.Info("Skipped deletion of '{0}' because it was modified locally", localPath);

            TriggerNewSyncForL2RCreate();

            DeleteMember(child, childCloudMember);
        }

        private void TriggerNewSyncForL2RCreate()
        {
            _syncStateMachine.RunAgain();
        }

        private void DeleteCryptMetafilesMetadata(IReadonlyLocalMember child, string localPath,
            CloudMember childCloudMember)
        {
            _logger.Info("Skipped deletion of '{0}' because it is crypt key- or overflow file", localPath);
            DeleteMember(child, childCloudMember);
        }

        private static bool IsCryptMetafile(IReadonlyLocalMember child)
        {
            return child.IsAnyCryptKey() || child.IsAnyOverflowFile();
        }


        /// <summary>
        /// Only the descendants' records are marked here. The folder's own record is marked by
        /// DeleteFolder, or by Delete for the root.
        /// </summary>
        private bool RemoveFolderCompletely(IReadonlyLocalMember localMember, string fullLocalFolderPath)
        {
            if (!MoveDirectoryToRecycleBinIfExists(fullLocalFolderPath))
            {
                _logger.Error("HandleFolderRemoval: Directory '{0}' could not be moved to recycle bin",
                    fullLocalFolderPath);
                return false;
            }

            DeleteAllChildrenFromRepositories(localMember);
            return true;
        }

        private void DeleteAllChildrenFromRepositories(IReadonlyLocalMember localMember)
        {
            IReadOnlyCollection<IReadonlyLocalMember> localMembers =
                _syncDataStore.GetContainingChildrenRecursively(localMember);

            _toBeDeletedLocalMemberIds.AddRange(localMembers.Select(x => x.Id));

            // Descendants without a pid contribute only their local id.
            _toBeDeletedCloudMemberPids.AddRange(
                localMembers.Where(m => m.Pid != null).Select(mem => mem.Pid));

            // This also marks every cloud record in the store whose pid matches no local member in
            // any store, not only the records inside this folder.
            IEnumerable<string> pidsToFlagForDelete = FindCloudMembersThatHaveNoCorrespondingLocalMember();

            _toBeDeletedCloudMemberPids.AddRange(pidsToFlagForDelete);
        }

        private IEnumerable<string> FindCloudMembersThatHaveNoCorrespondingLocalMember()
        {
            // The data store object must also implement ISyncDataStoreContainer, otherwise this
            // cast throws InvalidCastException.
            var syncDataStoreContainer = (ISyncDataStoreContainer)_syncDataStore;
            IEnumerable<string> pidsToFlagForDelete =
                _syncDataStore.GetAllCloudMembers()
                    .Where(m => !syncDataStoreContainer.ContainsInAnyStoreByLocalPid(m.Pid)).Select(m => m.Pid);
            return pidsToFlagForDelete;
        }

        #endregion

        #region low-level changes

        private bool MoveFileToRecycleBinIfExists(string targetFilePath)
        {
            // A missing file counts as success. Only an existing file depends on the result of
            // TryMoveToRecycleBin.
            return !_safeIoService.FileExists(targetFilePath)
                   || _safeIoService.TryMoveToRecycleBin(targetFilePath);
        }

        private bool MoveDirectoryToRecycleBinIfExists(string targetDirPath)
        {
            return !_safeIoService.DirectoryExists(targetDirPath) ||
                   _safeIoService.TryMoveToRecycleBin(targetDirPath);
        }

        /// <summary>
        /// A member counts as changed when it has no cloud record, or when the hashes differ and
        /// the local hash is set. For example, local null against cloud "x" counts as unchanged,
        /// while "a" against "b" counts as changed.
        /// </summary>
        private static bool HasChangedLocally(IReadonlyBaseMember localMember, CloudMember cloudMember)
        {
            return cloudMember == null ||
                   cloudMember.Chash != localMember.Chash && localMember.Chash != null;
        }

        /// <summary>
        /// Marks the records only. The disk is left untouched.
        /// </summary>
        private void DeleteMember(IReadonlyLocalMember localMember, CloudMember cloudMember)
        {
            _toBeDeletedLocalMemberIds.Add(localMember.Id);
            if (cloudMember != null)
            {
                _toBeDeletedCloudMemberPids.Add(cloudMember.Pid);
            }
        }

        #endregion
    }
}

/*
 * Turns the user's selection in the backup tree into the list of restore items. The extractor
 * reduces the tree to selected paths, each flagged as a folder or file node. Each path then picks
 * matching BackupItems from the full backup listing, and the factory converts every match into a
 * RestoreItem. Results are appended in selection order without de-duplication, so an item matched
 * by two selections appears twice.
 */
using App.Core.BackupAndRestore.Downloading;
using Common.Adapter;
using Common.IoC;
using Hub.Common.MessageData;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using System.Reflection.Emit;
using Common.Exceptions;

namespace App.Core.BackupAndRestore
{
    public class RestoreItemListCreator : IRestoreItemListCreator
    {
        private readonly ISelectedPathsExtractor _selectedPathsExtractor;
        private readonly IRestoreItemFactory _restoreItemFactory;
        private readonly IPath _path;

        public RestoreItemListCreator(ISelectedPathsExtractor selectedPathsExtractor, IRestoreItemFactory restoreItemFactory, IPath path)
        {
            _selectedPathsExtractor = selectedPathsExtractor;
            _restoreItemFactory = restoreItemFactory;
            _path = path;
        }

        public List<RestoreItem> GetItemsToRestore(List<BackupItem> allBackupItems, List<BackupTreeNode> treeNodeCollection, Backup backup)
        {
            List<RestorePathInfo> selectedPaths = _selectedPathsExtractor.GetSelectedPathsForRestore(treeNodeCollection);
            return GetRestoreItemsList(allBackupItems, backup, selectedPaths);
        }

        private List<RestoreItem> GetRestoreItemsList(List<BackupItem> allBackupItems, Backup backup, List<RestorePathInfo> selectedPaths)
        {
            List<RestoreItem> itemsToRestore = new List<RestoreItem>();

            foreach (RestorePathInfo selectedPathInfo in selectedPaths)
            {
                IEnumerable<RestoreItem> restoreItems = GetBackupItems(allBackupItems, selectedPathInfo, _path)
                    .Select(backupItem => _restoreItemFactory.Create(backupItem, backup));

                itemsToRestore.AddRange(restoreItems);
            }

            return itemsToRestore;
        }

        /// <summary>
        /// A folder selection takes everything beneath it recursively; a file-node selection takes
        /// only the files lying directly in that folder.
        /// </summary>
        private static IEnumerable<BackupItem> GetBackupItems(List<BackupItem> allBackupItems, RestorePathInfo selectedPathInfo, IPath path)
        {
            if (!selectedPathInfo.IsFolderPath)
            {
                return GetBackupItemsForFilesNode(allBackupItems, selectedPathInfo.Path, path);
            }

            return GetBackupItemsForFolder(allBackupItems, selectedPathInfo.Path);
        }

        private static IEnumerable<BackupItem> GetBackupItemsForFilesNode(List<BackupItem> allBackupItems, string selectedPath, IPath path)
        {
            return allBackupItems
                .Where(backupItem => IsChildFile(selectedPath, backupItem, path));
        }

        private static bool IsChildFile(string selectedPath, BackupItem backupItem, IPath path)
        {
            // Items for which no parent directory is returned never match a file-node selection.
            var parentPath = path.GetDirectoryName(backupItem.LocalPath);
            if (string.IsNullOrEmpty(parentPath))
            {
                return false;
            }

            // Both sides are normalized to one trailing separator, so selection C:\Docs\ matches
            // the parent C:\Docs of C:\Docs\a.txt. The match is exact, so a file in C:\Docs\Sub is
            // excluded.
            var parentPathMatches = EnsureTrailingSlash(parentPath) == EnsureTrailingSlash(selectedPath);
            var isFile = backupItem.FileSystemType == FileSystemType.File;
            return parentPathMatches && isFile;
        }

        private static IEnumerable<BackupItem> GetBackupItemsForFolder(List<BackupItem> allBackupItems, string selectedPath)
        {
            return allBackupItems
                .Where(backupItem => IsAnyElementInFolderRecursively(selectedPath, backupItem));
        }

        private static bool IsAnyElementInFolderRecursively(string selectedPath, BackupItem backupItem)
        {
            // The selected folder itself and its subfolders match as well as files, since no
            // FileSystemType check is made.
            return StartsWith(selectedPath, backupItem.LocalPath);
        }

        private static bool StartsWith(string needle, string haystack)
        {
            // Example: needle C:\Docs becomes C:\Docs\ and item C:\Docs\a.txt becomes
            // C:\Docs\a.txt\, which starts with it. C:\Docs2\b.txt does not match, because of the
            // added separator.
            return EnsureTrailingSlash(haystack).StartsWith(EnsureTrailingSlash(needle));
        }

        private static string EnsureTrailingSlash(string selectedPath)
        {
            // Trim removes separators at both ends, so a leading one is dropped too: /home/x
            // becomes home/x/ on Linux. Both operands pass through here, which keeps comparisons
            // consistent.
            return selectedPath.Trim(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }
    }
}

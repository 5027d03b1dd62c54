/*
 * Builds the folder tree shown when picking what to restore. Backup items are loaded, sorted by
 * LocalPath and inserted one by one under the node whose Path equals the item's parent directory.
 * Each folder node gets a non-folder "files" child that collects the byte sizes of files directly
 * inside it. After each file is added, folder sizes are recomputed over the whole tree. The token
 * is checked at nearly every step, so cancellation surfaces as OperationCanceledException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.RestoreSetup;
using Common.Adapter;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    public class RestoreTreeBuilder : IRestoreTreeBuilder
    {
        private readonly IRestoreSetupLoader _restoreSetupLoader;
        private readonly IDirectoryInfoFactory _directoryInfoFactory;

        public RestoreTreeBuilder(IRestoreSetupLoader restoreSetupLoader, IDirectoryInfoFactory directoryInfoFactory)
        {
            _restoreSetupLoader = restoreSetupLoader;
            _directoryInfoFactory = directoryInfoFactory;
        }

        public async Task<List<BackupTreeNode>> BuildTree(BackupAndRestore.Backup backup, CancellationToken cancellationToken)
        {
            // This check fires before the loader is called, so a token cancelled in advance costs
            // no file loading.
            cancellationToken.ThrowIfCancellationRequested();
            Files files = await GetFilesOfBackup(backup, cancellationToken);
            return BuildTree(files, cancellationToken);
        }

        /// <summary>
        /// Returns false for an empty path or a PathTooLongException. In that case AddFolderNode
        /// skips the folder entirely. Other exceptions from the factory are not caught here.
        /// </summary>
        private bool TryGetDirectoryName(string path, out string directoryName)
        {
            if (string.IsNullOrEmpty(path))
            {
                directoryName = string.Empty;
                return false;
            }

            try
            {
                directoryName = _directoryInfoFactory.NewDirectoryInfo(path).Name;
            }
            catch (PathTooLongException)
            {
                directoryName = string.Empty;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The files node is the only non-folder child, so its accumulated Size is the leaf value.
        /// Every folder is recomputed bottom-up as the sum of its children.
        /// </summary>
        private static long UpdateSizesRecursive(BackupTreeNode node, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (node.IsFolder == false)
            {
                return node.Size;
            }

            // Resetting to zero before summing lets this run again after every file without
            // counting earlier sums twice.
            node.Size = 0;

            foreach (BackupTreeNode child in node.Children)
            {
                node.Size += UpdateSizesRecursive(child, cancellationToken);
            }

            return node.Size;
        }

        /// <summary>
        /// Derives the parent path from LocalPath using the platform separator. With backslash,
        /// C:\A\B gives C:\A and C:\A gives C:\ with its separator kept. A trailing separator is
        /// trimmed first, so C:\A\ behaves like C:\A.
        /// </summary>
        private static string GetDirectoryNameSafe(BackupItem backupItem)
        {
            string path = backupItem.LocalPath.TrimEnd(Path.DirectorySeparatorChar);
            string[] parts = path.Split(Path.DirectorySeparatorChar);

            // A single segment such as C: has no parent, and null is returned.
            if (HasNoParent(parts))
            {
                return null;
            }

            // Removing the last segment's length keeps the trailing separator. For C:\A\B that
            // leaves C:\A\.
            string directoryName = path.Remove(path.Length - parts.Last().Length);

            // For a two-part path the separator stays, so the result equals a drive path like C:\.
            // Deeper paths lose it.
            return IsDrive(parts) ? directoryName : directoryName.TrimEnd(Path.DirectorySeparatorChar);
        }

        private static bool HasNoParent(string[] parts) => parts.Length == 1;
        private static bool IsDrive(string[] parts) => parts.Length == 2;

        private static BackupTreeNode CreateRestoreFolderNode(string localPath, string directoryName)
        {
            return new BackupTreeNode
            {
                IsFolder = true,
                CheckState = "unchecked",
                Path = localPath,
                Name = directoryName,
                Size = 0,
                Children = new List<BackupTreeNode>()
            };
        }

        /// <summary>
        /// The root is a nameless holder. Only its children are returned, so top-level entries
        /// become the list the UI receives.
        /// </summary>
        private List<BackupTreeNode> BuildTree(Files files, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var tree = new BackupTreeNode
            {
                IsFolder = true,
                Children = new List<BackupTreeNode>()
            };

            // Sorting by path puts a parent directory before its contents, so the parent node
            // already exists when a child looks it up.
            foreach (BackupItem backupItem in files.Items.OrderBy(i => i.LocalPath))
            {
                HandleItem(tree, backupItem, cancellationToken);
            }

            return tree.Children;
        }

        private async Task<Files> GetFilesOfBackup(BackupAndRestore.Backup backup, CancellationToken cancellationToken)
        {
            return await _restoreSetupLoader.GetFiles(backup, cancellationToken);
        }

        private void HandleItem(BackupTreeNode tree, BackupItem backupItem, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // For example, with items C:\A (directory), C:\A\B (directory) and C:\A\f.txt (file,
            // 10 bytes): A has no matching parent and becomes a top-level folder, B is added under
            // A, and f.txt adds 10 to A's files node, which makes A's size 10.
            string directoryName = GetDirectoryNameSafe(backupItem);
            BackupTreeNode parent = FindParentRecursive(tree, directoryName, cancellationToken);

            // A directory whose parent is not in the tree becomes a top-level node, and such a
            // file is dropped. This also happens when the parent folder was skipped because its
            // name could not be read.
            if (parent == null)
            {
                AddDirectoryAsRootNode(tree, backupItem, cancellationToken);
            }
            else
            {
                AddItem(parent, backupItem, tree, cancellationToken);
            }
        }

        private static BackupTreeNode FindParentRecursive(BackupTreeNode node, string directoryName,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The match is an exact string comparison, so the parent path must equal the parent
            // folder node's Path character for character.
            if (node.Path == directoryName)
            {
                return node;
            }

            // Files nodes have no Children list and are skipped by the Where. That way the search
            // never returns a files node, even though it shares its folder's Path. The search is
            // depth-first and stops at the first match.
            return node
                .Children
                .Where(c => c.Children != null)
                .Select(child => FindParentRecursive(child, directoryName, cancellationToken))
                .FirstOrDefault(parent => parent != null);
        }

        private void AddDirectoryAsRootNode(BackupTreeNode tree, BackupItem backupItem,
            CancellationToken cancellationToken)
        {
            // Only directories may become top-level nodes. A file without a parent is ignored.
            if (backupItem.FileSystemType == FileSystemType.Directory)
            {
                AddFolderNode(tree, backupItem, cancellationToken);
            }
        }

        private void AddFolderNode(BackupTreeNode parentNode, BackupItem backupItem, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // If no name can be derived, neither the folder node nor its files node is created.
            if (!TryGetDirectoryName(backupItem.LocalPath, out string directoryName))
            {
                return;
            }

            // The folder node starts at size 0 with an empty Children list, which
            // FindParentRecursive needs in order to search inside it.
            var node = CreateRestoreFolderNode(backupItem.LocalPath, directoryName);
            parentNode.Children.Add(node);

            // This non-folder child carries the folder's own path and name and holds the total
            // size of the files directly in the folder.
            var filesNode = CreateRestoreFilesNode(backupItem.LocalPath, directoryName);
            node.Children.Add(filesNode);
        }

        private void AddItem(BackupTreeNode parentNode, BackupItem backupItem, BackupTreeNode tree,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (backupItem.FileSystemType == FileSystemType.Directory)
            {
                AddFolderNode(parentNode, backupItem, cancellationToken);
                return;
            }

            // The first non-folder child is the files node that AddFolderNode created. If none
            // exists, the file's size is not counted.
            BackupTreeNode node = parentNode.Children.FirstOrDefault(c => c.IsFolder == false);

            if (node != null)
            {
                node.Size += backupItem.SizeInBytes;
                // This walks the entire tree after each file, so every folder size stays current.
                UpdateSizesRecursive(tree, cancellationToken);
            }
        }

        /// <summary>
        /// The node is left with no Children list, which is how FindParentRecursive recognizes it
        /// and skips it.
        /// </summary>
        private BackupTreeNode CreateRestoreFilesNode(string localPath, string directoryName)
        {
            return new BackupTreeNode
            {
                IsFolder = false,
                CheckState = BackupTreeCheckState.Unchecked,
                Size = 0,
                Name = directoryName,
                Path = localPath
            };
        }
    }
}

/*
 * Walks backup tree nodes depth-first and collects restore paths for checked nodes, in tree order.
 * A checked folder becomes a single folder path and its children are not visited, so it stands for
 * all of its content. Checked non-folder nodes become file paths. Every other node is descended
 * into.
 */
namespace App.Core.BackupAndRestore;

using Hub.Common.MessageData;
using System.Collections.Generic;

public class SelectedPathsExtractor : ISelectedPathsExtractor
{
    public List<RestorePathInfo> GetSelectedPathsForRestore(List<BackupTreeNode> treeNodeCollection)
    {
        var selectedPaths = new List<RestorePathInfo>();
        foreach (var backupTreeNode in treeNodeCollection)
        {
            AddCheckedNodesRestore(backupTreeNode, selectedPaths);
        }

        return selectedPaths;
    }

    private void AddCheckedNodesRestore(BackupTreeNode node, List<RestorePathInfo> selectedPaths)
    {
        if (IsCheckedFilesNode(node))
        {
            AddFilesPath(node, selectedPaths);
        }

        // The else branch skips the children of a checked folder. An unchecked folder, or a file
        // node that has children, is still searched recursively.
        if (IsCheckedFolderNode(node))
        {
            AddFolderPath(node, selectedPaths);
        }
        else if (node.Children != null)
        {
            foreach (var child in node.Children)
            {
                AddCheckedNodesRestore(child, selectedPaths);
            }
        }
    }

    private static void AddFilesPath(BackupTreeNode parentNode, List<RestorePathInfo> selectedPathInfos)
    {
        if (parentNode is null)
        {
            return;
        }

        selectedPathInfos.Add(new RestorePathInfo
        {
            Path = parentNode.Path,
            IsFolderPath = false
        });
    }

    private void AddFolderPath(BackupTreeNode folderNode, List<RestorePathInfo> selectedPathInfos)
    {
        selectedPathInfos.Add(new RestorePathInfo
        {
            Path = folderNode.Path, IsFolderPath = true
        });
    }

    private static bool IsCheckedFilesNode(BackupTreeNode node)
    {
        // Only the Checked state counts; any other check state makes the node not selected here.
        return !node.IsFolder && node.CheckState is BackupTreeCheckState.Checked;
    }

    private static bool IsCheckedFolderNode(BackupTreeNode node)
    {
        return node.CheckState is BackupTreeCheckState.Checked && node.IsFolder;
    }
}

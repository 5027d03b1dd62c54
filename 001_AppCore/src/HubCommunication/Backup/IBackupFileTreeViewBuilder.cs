/*
 * Builds BackupTreeNode lists in three ways: from given root and file path collections, with no
 * input at all, or for one path together with a check-state string.
 */
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    public interface IBackupFileTreeViewBuilder
    {
        List<BackupTreeNode> BuildTrees(IReadOnlyCollection<string> rootPaths, IReadOnlyCollection<string> filePaths);

        List<BackupTreeNode> BuildRootTrees();

        List<BackupTreeNode> LoadNodesForPath(string path, string checkState);
    }
}

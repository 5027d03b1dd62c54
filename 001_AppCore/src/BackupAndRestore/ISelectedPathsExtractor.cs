/*
 * Turns the selected backup tree nodes into the list of path infos to restore.
 */
using System.Collections.Generic;

namespace App.Core.BackupAndRestore
{
    public interface ISelectedPathsExtractor
    {
        List<RestorePathInfo> GetSelectedPathsForRestore(List<Hub.Common.MessageData.BackupTreeNode> treeNodeCollection);
    }
}

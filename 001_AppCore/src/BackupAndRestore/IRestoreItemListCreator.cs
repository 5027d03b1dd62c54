/*
 * Builds the restore item list from all backup items, the selected backup tree nodes and the
 * backup they belong to.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore
{
    public interface IRestoreItemListCreator
    {
        List<RestoreItem> GetItemsToRestore(List<BackupItem> allBackupItems, List<Hub.Common.MessageData.BackupTreeNode> selectedPaths, Backup backup);
    }
}

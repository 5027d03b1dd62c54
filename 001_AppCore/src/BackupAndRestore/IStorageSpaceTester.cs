/*
 * Asynchronously checks the available storage space against a list of backup items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IStorageSpaceTester
    {
        Task CheckAvailableSpace(List<BackupItem> backupItems);
    }
}

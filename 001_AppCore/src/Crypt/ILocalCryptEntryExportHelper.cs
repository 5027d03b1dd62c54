/*
 * Counts the synced crypt containers for export.
 */
namespace App.Core.Crypt
{
    public interface ILocalCryptEntryExportHelper
    {
        int GetSyncedContainerCount();
    }
}

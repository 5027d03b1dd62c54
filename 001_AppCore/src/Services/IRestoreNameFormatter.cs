/*
 * Builds a directory-name string from a Backup.
 */
using App.Core.BackupAndRestore;

namespace App.Core.Services
{
    public interface IRestoreNameFormatter
    {
        string GetDirectoryNameLegalFormattedName(Backup backup);
    }
}

/*
 * Supplies the backup and restore UI texts without real content: every property, evaluated on each
 * read, returns whatever Debugging.BreakOrReturnEmptyString yields.
 */
using Common.Debugging;

namespace App.Core.BackupAndRestore;

public class DefaultBackupAndRestoreResourcesProvider : IBackupAndRestoreResourcesProvider
{
    public string LastBackupIncomplete => BreakOrReturnEmptyString();
    public string DeleteBackupLinkText => BreakOrReturnEmptyString();
    public string RestoreBackupLinkText => BreakOrReturnEmptyString();
    public string RestoreGetMetadataFailedText => BreakOrReturnEmptyString();
    public string RestoreGetMetadataFailedCaption => BreakOrReturnEmptyString();
    public string BackupFilesText => BreakOrReturnEmptyString();

    /// <summary>
    /// Shared by all properties so they behave alike.
    /// </summary>
    private static string BreakOrReturnEmptyString()
    {
        return Debugging.BreakOrReturnEmptyString();
    }
}

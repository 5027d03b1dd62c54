/*
 * Turns a backup's finish date, without seconds, and its OS family into strings.
 */
namespace App.Core.BackupAndRestore
{
    public interface IBackupFormatter
    {
        string GetFormattedFinishDateWithoutSeconds(Backup backup);
        string GetFormattedOsFamily(Backup backup);
    }
}

/*
 * Holds what a restore works on: the backup, its items, their total size and count, the restore
 * and cache paths, and whether the restore has started. It also offers a Clear call.
 */
namespace App.Core.BackupAndRestore;

public interface ICurrentRestoreSettings
{
    List<RestoreItem> RestoreItems { get; set; }
    long TotalRestoreSize { get; set; }
    int TotalRestoreCount { get; set; }
    Backup CurrentBackup { get; set; }
    string CurrentRestorePath { get; set; }
    string CurrentRestoreCachePath { get; }
    bool IsRestoreStarted { get; }
    string? SelectedRestorePath { get; set; }
    void Clear();
}

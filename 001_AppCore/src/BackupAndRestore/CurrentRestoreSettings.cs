/*
 * Holds the mutable state of the restore in progress: the selected items, their totals, the backup
 * and the target path. A restore counts as started once CurrentRestorePath is not empty.
 */
namespace App.Core.BackupAndRestore;

public class CurrentRestoreSettings : ICurrentRestoreSettings
{
    public List<RestoreItem> RestoreItems { get; set; }
    public long TotalRestoreSize { get; set; }
    public int TotalRestoreCount { get; set; }
    
    public Backup CurrentBackup { get; set; }
    public string CurrentRestorePath { get; set; }
    /// <summary>
    /// Points to a ".cache" folder under the restore path, and is empty before a restore starts.
    /// </summary>
    public string CurrentRestoreCachePath
        => !IsRestoreStarted
        ? string.Empty
        : Path.Combine(CurrentRestorePath, ".cache");
    
    public bool IsRestoreStarted
        => !string.IsNullOrEmpty(CurrentRestorePath);
    
    public string? SelectedRestorePath { get; set; } = null;

    /// <summary>
    /// Only the path is reset. That ends the started state, but the items, totals and backup keep
    /// their values.
    /// </summary>
    public void Clear()
    {
        CurrentRestorePath = null!;
    }

    public bool RestoreImages { get; set; }
}

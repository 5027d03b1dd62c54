/*
 * Holds the backup settings a device keeps: the root folders and single files to back up, the
 * schedule, the name, and whether deleted files are removed. FeatureInitializer loads them after
 * the global backup path.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace App.Core.BackupAndRestore;

public interface IBackupSettingsJson
{
    event PropertyChangedEventHandler? PropertyChanged;
    bool RemoveDeletedFilesInBackup { get; set; }
    ScheduleFrequency ScheduleFrequency { get; set; }
    int ScheduledHourOfDay { get; set; }
    DayOfWeek? ScheduledDayOfWeek { get; set; }
    string Name { get; set; }
    ReadOnlyCollection<string> BackupRootpaths { get; }
    ReadOnlyCollection<string> BackupFilepaths { get; }
    bool HasConfiguredBackup { get; }
    Task Load();
    Task Save();
    /// <summary>
    /// The paths set here are read back only through the read-only collections.
    /// </summary>
    void SetRootPaths(List<string> expectedPaths);
    void SetBackupFilePaths(List<string> expectedPaths);
}

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Progress of a backup or restore run in files and bytes.
    /// </summary>
    public class BackupAndRestoreProgressItem
    {
        public int CurrentFiles { get; set; }
        public int TotalFiles { get; set; }
        public long CurrentBytes { get; set; }
        public long TotalBytes { get; set; }
    }
}

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// A path the user selected in the restore tree, and whether it names a folder.
    /// </summary>
    public class RestorePathInfo
    {
        public string Path { get; set; }
        public bool IsFolderPath { get; set; }
    }
}

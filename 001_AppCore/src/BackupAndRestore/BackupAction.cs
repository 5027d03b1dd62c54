namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// What a backup run does with one item, as the local and remote snapshots compare.
    /// </summary>
    public enum BackupAction
    {
        None,
        Create,
        Update,
        ContinueUpload,
        Delete,
        DeletePartiallyUploaded
    }
}

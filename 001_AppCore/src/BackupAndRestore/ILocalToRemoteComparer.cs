namespace App.Core.BackupAndRestore
{
    public interface ILocalToRemoteComparer
    {
        /// <summary>
        /// The local items with the action each needs, followed by the remote items that no longer
        /// stand locally, marked Delete.
        /// </summary>
        List<BackupItem> Compare(List<BackupItem> localItems, List<BackupItem> remoteItems, CancellationToken ct);
    }
}

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Matches local and remote items by local path, compared as the file system compares names.
    /// A file is created when missing remotely and updated when its size or fingerprint changed; a
    /// directory is only ever created. An item that could not be read locally is left as it is on
    /// both sides.
    /// </summary>
    public class LocalToRemoteComparer : ILocalToRemoteComparer
    {
        private static readonly StringComparer PathComparer =
            OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;

        public List<BackupItem> Compare(List<BackupItem> localItems, List<BackupItem> remoteItems, CancellationToken ct)
        {
            var remoteByPath = new Dictionary<string, BackupItem>(PathComparer);
            foreach (var remoteItem in remoteItems)
            {
                remoteByPath[remoteItem.LocalPath] = remoteItem;
            }

            var result = new List<BackupItem>();
            foreach (var localItem in localItems)
            {
                ct.ThrowIfCancellationRequested();
                remoteByPath.TryGetValue(localItem.LocalPath, out var remoteItem);
                remoteByPath.Remove(localItem.LocalPath);
                localItem.Action = GetAction(localItem, remoteItem);
                result.Add(localItem);
            }

            foreach (var remoteOnlyItem in remoteByPath.Values)
            {
                remoteOnlyItem.Action = BackupAction.Delete;
                result.Add(remoteOnlyItem);
            }

            return result;
        }

        private static BackupAction GetAction(BackupItem localItem, BackupItem? remoteItem)
        {
            if (localItem.HasLocalErrors) return BackupAction.None;
            if (remoteItem == null) return BackupAction.Create;
            if (localItem.FileSystemType == FileSystemType.Directory) return BackupAction.None;

            var changed = remoteItem.FileSystemType != FileSystemType.File
                || remoteItem.SizeInBytes != localItem.SizeInBytes
                || remoteItem.Fingerprint != localItem.Fingerprint;
            return changed ? BackupAction.Update : BackupAction.None;
        }
    }
}

/*
 * Marks the key file and overflow file that belong to a file system entry as deleted in the fast
 * changeset cache. Each lookup goes by the Id stored on the entry.
 */
using Common.DB.Models;
using Core.Models;
using Core.Utils;
using Sync.SyncEngine;

namespace Sync.Crypt;

public class CryptRelatedFilesAsDeletedMarker : ICryptRelatedFilesAsDeletedMarker
{
    public void MarkKeyAsDeletedIfNecessary(FileSystemEntry fileSystemEntry, IFastChangesetCache fastChangesetCache)
    {
        var keyId = fileSystemEntry.KeyId;

        // The cache result is passed to MarkAsDeleted without a null check.
        if (keyId.HasValue)
        {
            var correspondingKeyFile = fastChangesetCache.FindById(keyId.Value);

            fastChangesetCache.MarkAsDeleted(correspondingKeyFile);
        }
    }

    public void MarkOverflowFileAsDeletedIfNecessary(FileSystemEntry fileSystemEntry,
        IFastChangesetCache fastChangesetCache)
    {
        // Containers are skipped, so their OverflowId is never looked at here.
        if (fileSystemEntry.IsContainer())
        {
            return;
        }

        var overflowFileSystemEntry = FindCorrespondingOverflowFile(fileSystemEntry, fastChangesetCache);

        if (overflowFileSystemEntry == null)
        {
            return;
        }

        fastChangesetCache.MarkAsDeleted(overflowFileSystemEntry);
    }

    /// <summary>
    /// Receives the FileSystemEntry as a LocalMember. It returns null when no OverflowId is set,
    /// and otherwise whatever the cache finds for that Id.
    /// </summary>
    private FileSystemEntry? FindCorrespondingOverflowFile(LocalMember localMember,
        IFastChangesetCache fastChangesetCache)
    {
        if (!localMember.OverflowId.HasValue)
        {
            return null;
        }

        return fastChangesetCache.FindById(localMember.OverflowId.Value);
    }
}

/*
 * Declares conditional marking of a file system entry's key file and overflow file as deleted,
 * working against an IFastChangesetCache.
 */
using Core.Models;
using Sync.SyncEngine;

namespace Sync.Crypt;

public interface ICryptRelatedFilesAsDeletedMarker
{
    void MarkKeyAsDeletedIfNecessary(FileSystemEntry fileSystemEntry, IFastChangesetCache fastChangesetCache);
    void MarkOverflowFileAsDeletedIfNecessary(FileSystemEntry fileSystemEntry, IFastChangesetCache fastChangesetCache);
}

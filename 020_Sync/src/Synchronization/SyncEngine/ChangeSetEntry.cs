/*
 * Pairs a file system entry with the kind of change seen for it. The entry is fixed, but its
 * modification type can be changed later.
 */
using Core.Models;

namespace Sync.Synchronization.SyncEngine;

public class ChangeSetEntry
{
    public ChangeSetEntry(FileSystemEntry fileSystemEntry, ModificationType modificationType)
    {
        FileSystemEntry = fileSystemEntry;
        ModificationType = modificationType;
    }

    public ModificationType ModificationType { get; set; }

    public FileSystemEntry FileSystemEntry { get; }
}

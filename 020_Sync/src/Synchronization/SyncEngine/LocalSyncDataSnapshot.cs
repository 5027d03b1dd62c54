/*
 * Groups three references into one immutable value: a collection of file system entries, a
 * dictionary of entries keyed by string, and a root entry. The constructor stores them as given
 * and nothing validates them. Equality and hashing combine all three members.
 */
using Core.Models;

namespace Sync.Synchronization.SyncEngine;

public struct LocalSyncDataSnapshot : IEquatable<LocalSyncDataSnapshot>
{
    public LocalSyncDataSnapshot(
        IReadOnlyCollection<FileSystemEntry> entries,
        Dictionary<string, FileSystemEntry> syncedEntries,
        FileSystemEntry root)
    {
        Entries = entries;
        SyncedEntries = syncedEntries;
        Root = root;
    }

    public IReadOnlyCollection<FileSystemEntry> Entries { get; }
    public Dictionary<string, FileSystemEntry> SyncedEntries { get; }
    public FileSystemEntry Root { get; }

    #region Equality Members
    
    public bool Equals(LocalSyncDataSnapshot other)
    {
        // Static object.Equals counts two nulls as equal and otherwise calls the first member's
        // Equals; for the Dictionary this is reference identity, so two dictionaries with equal
        // contents still differ.
        return Equals(Entries, other.Entries) && Equals(SyncedEntries, other.SyncedEntries) && Equals(Root, other.Root);
    }

    public override bool Equals(object? obj)
    {
        return obj is LocalSyncDataSnapshot other && Equals(other);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Null members add 0, so a default-constructed snapshot hashes to 0; unchecked lets
            // the 397 multiplications wrap instead of throwing.
            int hashCode = Entries != null ? Entries.GetHashCode() : 0;
            hashCode = (hashCode * 397) ^ (SyncedEntries != null ? SyncedEntries.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Root != null ? Root.GetHashCode() : 0);
            return hashCode;
        }
    }

    public static bool operator ==(LocalSyncDataSnapshot left, LocalSyncDataSnapshot right) => left.Equals(right);
    public static bool operator !=(LocalSyncDataSnapshot left, LocalSyncDataSnapshot right) => !left.Equals(right);
    
    #endregion
}

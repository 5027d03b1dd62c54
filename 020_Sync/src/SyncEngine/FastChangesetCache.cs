/*
 * Holds every entry of a sync pass in a list and keeps four dictionaries over the same objects: by
 * Id, by Luid, by FileGuid, and by ParentId then Id. AddEntry gives entries without an id the next
 * value of a running counter, then indexes them. Updates remove old keys, copy the new data into
 * the existing object with Update, then add the keys again, so lookups keep returning the instance
 * held in the list. Lookups try the index first and scan the list when the key is missing or the
 * indexed entry's key no longer matches. Dispose empties the list and all indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Common.Extensions;
using Common.Enumerations;
using Core.Models;

namespace Sync.SyncEngine
{
    public class FastChangesetCache : IFastChangesetCache, IEnumerable<FileSystemEntry>, IDisposable
    {
        /// <summary>
        /// Highest id seen or handed out so far; the next generated id is one more than this.
        /// </summary>
        private long _lastUsedId;

        protected readonly List<FileSystemEntry> ChangesetList;
        protected readonly Dictionary<string, FileSystemEntry> FileGuidIndex;
        protected readonly Dictionary<long, FileSystemEntry> IdIndex;
        protected readonly Dictionary<string, FileSystemEntry> LuidIndex;
        /// <summary>
        /// Outer key is a parent id, inner key the child's Id; an entry stays in its old bucket
        /// after its ParentId changes until FindSiblingsByParentId prunes it.
        /// </summary>
        protected readonly Dictionary<long, Dictionary<long, FileSystemEntry>> ParentIdIndex;

        public FastChangesetCache(long lastUsedId)
        {
            // lastUsedId must be the SyncId of the last file downloaded from server. If set to 0, all files will begin syncing.
            _lastUsedId = lastUsedId;
            ChangesetList = [];
            LuidIndex = [];
            IdIndex = [];
            FileGuidIndex = [];
            ParentIdIndex = [];
        }

        public void AddEntry(FileSystemEntry entry)
        {
            // Assign Id if zero, ensuring we use the last provided Id from server.
            if (entry.Id <= 0)
            {
                // With _lastUsedId at 10, an entry with Id 0 gets 11 and the counter becomes 11;
                // an entry arriving with Id 25 keeps it and moves the counter to 25, so the next
                // generated id is 26.
                entry.Id = ++_lastUsedId;
            }
            else if (entry.Id > _lastUsedId)
            {
                _lastUsedId = entry.Id;
            }

            ChangesetList.Add(entry);
            // The Luid, Id and FileGuid indexes use Dictionary.Add, so a second entry sharing one
            // of those keys makes this throw ArgumentException.
            AddIndexEntry(entry);
        }

        private void TryAddToParentIdIndex(FileSystemEntry entry)
        {
            // Entries with a null ParentId cannot be found through FindSiblingsByParentId.
            if (entry.ParentId == null)
            {
                return;
            }

            if (ParentIdIndex.TryGetValue(entry.ParentId.Value, out Dictionary<long, FileSystemEntry>? relatedEntries))
            {
                // TryAdd leaves a child already held under the same Id untouched, so indexing
                // again after an update does not throw.
                relatedEntries.TryAdd(entry.Id, entry);
                return;
            }

            ParentIdIndex[entry.ParentId.Value] = new Dictionary<long, FileSystemEntry>()
            {
                {
                    entry.Id,
                    entry
                }
            };
        }

        public void Dispose()
        {
            // After Dispose, lookups return null, false or an empty sequence, and the UpdateItem
            // methods throw, since nothing is indexed any more.
            ChangesetList.ClearCompletely();
            LuidIndex.Clear();
            LuidIndex.TrimExcess();
            IdIndex.Clear();
            IdIndex.TrimExcess();
            FileGuidIndex.Clear();
            FileGuidIndex.TrimExcess();
            ParentIdIndex.Clear();
            ParentIdIndex.TrimExcess();

            GC.SuppressFinalize(this);
        }

        public bool ContainsByParentIdAndNameCombination(long parentId, string name)
        {
            // Names are compared with string ==, which is ordinal and case sensitive, and only
            // entries whose ParentId still equals parentId count, because FindSiblingsByParentId
            // prunes moved entries first.
            return FindSiblingsByParentId(parentId).Any(entry => entry.Name == name);
        }

        public FileSystemEntry? FindById(long id)
        {
            if (!IdIndex.TryGetValue(id, out FileSystemEntry? entry))
            {
                // Fallback when Index is not up to date. 
                return ChangesetList.SingleOrDefault(entry => entry.Id == id);
            }

            // Validating prevents serious bugs with hard to find reasons.
            if (entry.Id != id)
            {
                // Update can change the Id of an indexed object; the list scan then finds the
                // entry that now carries this id. SingleOrDefault throws if two list entries share
                // it.
                return ChangesetList.SingleOrDefault(entry => entry.Id == id);
            }

            return entry;
        }

        public FileSystemEntry? FindByLuid(string luid)
        {
            if (!LuidIndex.TryGetValue(luid, out FileSystemEntry? entry))
            {
                // Fallback when Index is not up to date. 
                return ChangesetList.SingleOrDefault(entry => entry.Luid == luid);
            }

            if (entry.Luid != luid)
            {
                // UpdateItemByLuid never rebuilds the Luid key, so an Update that changes Luid
                // leaves the old key pointing at this entry and lands here.
                return ChangesetList.SingleOrDefault(entry => entry.Luid == luid);
            }

            return entry;
        }

        public FileSystemEntry? FindByFileGuid(string fileGuid)
        {
            if (!FileGuidIndex.TryGetValue(fileGuid, out FileSystemEntry? entry))
            {
                // Fallback when Index is not up to date. 
                return ChangesetList.SingleOrDefault(entry => entry.FileGuid == fileGuid);
            }

            if (entry.FileGuid != fileGuid)
            {
                // Fallback when Index is not up to date. 
                return ChangesetList.SingleOrDefault(entry => entry.FileGuid == fileGuid);
            }

            return entry;
        }

        public void MarkAsDeleted(FileSystemEntry entry)
        {
            // UpdateItemById looks up the indexed instance by entry.Id, which must already be in
            // the cache or ArgumentException is thrown.
            entry.DbAction = DbAction.Delete;
            UpdateItemById(entry);
        }

        /// <summary>
        /// Example: an entry indexed under parent 4 and later updated to ParentId 9 is removed from
        /// the 4 bucket; the 9 bucket gained it when the update indexed it again.
        /// </summary>
        private static void RemoveSiblingsLeftByMove(long parentId, Dictionary<long, FileSystemEntry> siblings)
        {
            // Iterate backwards to maintain a valid index during removal.
            for (int i = siblings.Values.Count - 1; i >= 0; i--)
            {
                var (key, entry) = siblings.ElementAt(i);
                if (entry.ParentId != parentId)
                {
                    siblings.Remove(key);
                }
            }
        }

        public IEnumerable<FileSystemEntry> FindSiblingsByParentId(long parentId)
        {
            if (!ParentIdIndex.TryGetValue(parentId, out Dictionary<long, FileSystemEntry>? siblings))
            {
                // An unknown parent yields an empty array, not null.
                return [];
            }

            // The moving of elements will cause a break in the iteration of foreach within the index. 
            RemoveSiblingsLeftByMove(parentId, siblings);

            // Values is the bucket's own collection, not a copy, so later changes to the bucket
            // show through it.
            return siblings.Values;
        }

        public FileSystemEntry? FindNoneEntryByNameAndParentId(string name, long parentId)
        {
            // Picks the first sibling with an equal name whose Luid is null, empty or whitespace.
            return FindSiblingsByParentId(parentId)
                .FirstOrDefault(entry => entry.Name.Equals(name) && IsNoneEntry(entry));
        }

        public void UpdateItemByLuid(FileSystemEntry item)
        {
            if (LuidIndex.TryGetValue(item.Luid, out FileSystemEntry? existingItem))
            {
                UpdateItemByLuid(existingItem, item);
            }
            else
            {
                // Nothing is changed when the Luid is not indexed.
                throw new ArgumentException("Item to update could not be found by Luid.");
            }
        }

        public void UpdateItemById(FileSystemEntry item)
        {
            if (IdIndex.TryGetValue(item.Id, out FileSystemEntry? existingItem))
            {
                UpdateItemById(existingItem, item);
            }
            else
            {
                throw new ArgumentException("Item to update could not be found by Id.");
            }
        }

        public IEnumerator<FileSystemEntry> GetEnumerator()
        {
            return ChangesetList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Null, empty and whitespace-only Luids all count as none.
        /// </summary>
        private static bool IsNoneEntry(FileSystemEntry entry)
        {
            return string.IsNullOrWhiteSpace(entry.Luid);
        }

        private void UpdateItemByLuid(FileSystemEntry oldItem, FileSystemEntry item)
        {
            // Keys are removed before Update so the old values are still readable, and added after
            // it with the new ones; only the Id and FileGuid keys are rebuilt here.
            TryRemoveIdIndex(oldItem.Id);
            TryRemoveFileGuidIndex(oldItem.FileGuid);

            // Update copies into oldItem, so the instance in ChangesetList and in every index
            // stays the same object.
            oldItem.Update(item);

            TryAddToFileGuidIndex(oldItem);
            TryAddToIdIndex(oldItem);
            TryAddToParentIdIndex(oldItem);
        }

        private void UpdateItemById(FileSystemEntry oldItem, FileSystemEntry item)
        {
            // Mirrors UpdateItemByLuid but rebuilds the Luid and FileGuid keys, leaving the Id key
            // as it was.
            TryRemoveLuidIndex(oldItem.Luid);
            TryRemoveFileGuidIndex(oldItem.FileGuid);

            oldItem.Update(item);

            TryAddToFileGuidIndex(oldItem);
            TryAddToLuidIndex(oldItem);
            TryAddToParentIdIndex(oldItem);
        }

        private void AddIndexEntry(FileSystemEntry entry)
        {
            TryAddToLuidIndex(entry);
            TryAddToIdIndex(entry);
            TryAddToFileGuidIndex(entry);
            TryAddToParentIdIndex(entry);
        }

        private void TryAddToFileGuidIndex(FileSystemEntry entry)
        {
            if (string.IsNullOrEmpty(entry.FileGuid))
            {
                return;
            }

            // Add, not the indexer, so a FileGuid already held by another entry throws.
            FileGuidIndex.Add(entry.FileGuid, entry);
        }

        private void TryAddToLuidIndex(FileSystemEntry entry)
        {
            // The null-conditional also sends a null entry to the early return.
            if (string.IsNullOrEmpty(entry?.Luid))
            {
                return;
            }

            LuidIndex.Add(entry.Luid, entry);
        }

        private void TryAddToIdIndex(FileSystemEntry entry)
        {
            // AddEntry assigns a positive id before indexing, so reaching this means an Update set
            // Id to zero or below.
            if (entry.Id <= 0)
            {
                throw new ArgumentException("Id is not allowed to be zero at this point.");
            }

            IdIndex.Add(entry.Id, entry);
        }

        private void TryRemoveLuidIndex(string luid)
        {
            if (string.IsNullOrEmpty(luid))
            {
                return;
            }

            LuidIndex.Remove(luid);
        }

        private void TryRemoveFileGuidIndex(string fileGuid)
        {
            if (string.IsNullOrEmpty(fileGuid))
            {
                return;
            }

            FileGuidIndex.Remove(fileGuid);
        }

        private void TryRemoveIdIndex(long id)
        {
            // Removing a missing key returns false without throwing, so no guard is needed.
            IdIndex.Remove(id);
        }
    }
}

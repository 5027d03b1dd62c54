/*
 * Keeps a cache of tree view members and their plain content keys, keyed by pid, along with one
 * saved snapshot. SaveCache copies the live cache into the snapshot. ResetToSavedCache replaces
 * the live cache with a copy of the snapshot and then drops the snapshot, so a second reset does
 * nothing until the next save. DropSavedCache discards the snapshot without touching the live
 * cache. Copies clone each entry shallowly, so they share member and key objects.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models.BaseModels;
using Crypt;

namespace App.Core.HubCommunication.Synchronization
{
    public class CachedTreeViewData : System.ICloneable
    {
        public IReadonlyBaseMember BaseMember { get; }
        public ContentKey ContentKey { get; }

        public CachedTreeViewData(IReadonlyBaseMember baseMember, ContentKey contentKey = null)
        {
            BaseMember = baseMember;
            ContentKey = contentKey;
        }

        public object Clone()
        {
            // MemberwiseClone is shallow, so the clone points to the same BaseMember and
            // ContentKey objects as the original.
            return MemberwiseClone();
        }
    }

    public class TreeViewCache : ITreeViewCache
    {
        /// <summary>
        /// Null means no snapshot is saved, and ResetToSavedCache then returns without changing
        /// anything.
        /// </summary>
        private Dictionary<string, CachedTreeViewData> _treeViewMemberResetCache;
        
        private Dictionary<string, CachedTreeViewData> _treeViewMemberCache = new Dictionary<string, CachedTreeViewData>();

        public void Clear()
        {
            // Clearing empties only the live cache and leaves any saved snapshot in place.
            _treeViewMemberCache.Clear();
        }

        public void Add(IReadonlyBaseMember baseMember, ContentKey plainKey)
        {
            // Adding a pid that is already present replaces its entry, so the newest member and
            // key always win.
            if (_treeViewMemberCache.ContainsKey(baseMember.Pid))
            {
                _treeViewMemberCache[baseMember.Pid] = new CachedTreeViewData(baseMember, plainKey);
            }
            else
            {
                _treeViewMemberCache.Add(baseMember.Pid, new CachedTreeViewData(baseMember, plainKey));
            }
        }

        public bool TryGetCachedData(string pid, out CachedTreeViewData cachedTreeViewData)
        {
            return _treeViewMemberCache.TryGetValue(pid, out cachedTreeViewData);
        }

        public bool IsEmpty()
        {
            return !_treeViewMemberCache.Any();
        }
        
        public void SaveCache()
        {
            _treeViewMemberResetCache = CloneCache(_treeViewMemberCache);
        }

        public void ResetToSavedCache()
        {
            if (_treeViewMemberResetCache == null)
            {
                return;
            }

            _treeViewMemberCache = CloneCache(_treeViewMemberResetCache);
            _treeViewMemberResetCache = null;
        }
        
        public void DropSavedCache()
        {
            _treeViewMemberResetCache = null;
        }

        private Dictionary<string, CachedTreeViewData> CloneCache(Dictionary<string, CachedTreeViewData> source)
        {
            // Capacity and comparer are taken from the live cache, even when the source is the
            // snapshot.
            var destinationDict = new Dictionary<string, CachedTreeViewData>(_treeViewMemberCache.Count, _treeViewMemberCache.Comparer);
            foreach (var entry in source)
            {
                destinationDict.Add(entry.Key, (CachedTreeViewData)entry.Value.Clone());
            }
            return destinationDict;
        }
    }
}

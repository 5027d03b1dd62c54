/*
 * Stores members pending sync in a concurrent dictionary keyed by Luid; each entry holds the Luid,
 * the local path and the crypt flag. Adding an existing Luid replaces its entry, so a member
 * appears at most once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Sync.Services
{
    internal class MembersToSyncIndex
    {
        private readonly IDictionary<string, MembersToSyncIndexEntry> _entriesByLuid =
            new ConcurrentDictionary<string, MembersToSyncIndexEntry>();

        public IEnumerable<MembersToSyncIndexEntry> Entries => _entriesByLuid.Values;

        /// <summary>
        /// Throws KeyNotFoundException for an unknown Luid; the handler calls ContainsByLuid first.
        /// </summary>
        public MembersToSyncIndexEntry GetByLuid(string luid) =>
            _entriesByLuid[luid];

        public bool ContainsByLuid(string luid) => _entriesByLuid.ContainsKey(luid);

        public void Add(string luid, string path, bool isCrypt)
        {
            // Both values are required: the Luid because it is the dictionary key, and the path
            // because path lookups read it on every entry.
            if (luid == null)
            {
                throw new ArgumentNullException(nameof(luid), "Argument luid must not be null!");
            }

            if (path == null)
            {
                throw new ArgumentNullException(nameof(path), "Argument path must not be null!");
            }

            AddEntry(luid, path, isCrypt);
        }

        public bool RemoveByLuid(string luid) => _entriesByLuid.Remove(luid);

        public void Clear() => _entriesByLuid.Clear();

        private void AddEntry(string luid, string path, bool isCrypt)
        {
            _entriesByLuid[luid] = new MembersToSyncIndexEntry { Luid = luid, Path = path, IsCrypt = isCrypt };
        }
    }
}

/*
 * Keeps the in-memory set of members pending sync, keyed by Luid, and answers path and Luid
 * lookups against it. Each entry carries a crypt flag. The flag is either given by the caller or
 * derived at add time from the data store's container records and from crypt entries already in
 * the index.
 */
using System.Linq;
using Core.Services;
using Sync.Persistence;
using Sync.Synchronization;

namespace Sync.Services
{
    public class MembersToSyncHandler : IMembersToSyncHandler
    {
        private readonly IPathComparisonService _pathComparisonService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly MembersToSyncIndex _membersToSyncIndex = new();
        
        private readonly MembersToSyncHandlerPathConstraints _pathConstraints = new();

        public MembersToSyncHandler(ISyncDataStore syncDataStore, IPathComparisonService pathComparisonService)
        {
            _syncDataStore = syncDataStore;
            _pathComparisonService = pathComparisonService;
        }

        public void AddMember(string luid, string path, bool isCrypt)
        {
            _membersToSyncIndex.Add(luid, path, isCrypt);
        }

        /// <summary>
        /// The derived flag depends on entries already present, so adding a member before the crypt
        /// entry it is matched against leaves it marked plain.
        /// </summary>
        public void AddMember(string luid, string path)
        {
            var isCrypt = IsCrypt(luid, path);
            AddMember(luid, path, isCrypt);
        }

        /// <summary>
        /// Matches when the given path equals an entry's path or is an ancestor folder of it.
        /// Querying 'C:\A' finds an entry at 'C:\A\b.txt', but querying 'C:\A\b.txt' does not find
        /// an entry at 'C:\A'.
        /// </summary>
        public bool ContainsByPath(string path) =>
            !string.IsNullOrEmpty(path) && _membersToSyncIndex.Entries.Any(
                e => _pathConstraints.Contains(path, e.Path));

        public bool RemoveByLuid(string luid) => luid != null && _membersToSyncIndex.RemoveByLuid(luid);

        public void Clear() => _membersToSyncIndex.Clear();

        /// <summary>
        /// An unknown Luid makes both this and the crypt variant return false, so a false from one
        /// does not imply a true from the other.
        /// </summary>
        public bool ContainsPlainMemberByLuid(string luid) =>
            luid != null && _membersToSyncIndex.ContainsByLuid(luid) && !_membersToSyncIndex.GetByLuid(luid).IsCrypt;

        public bool ContainsCryptMemberByLuid(string luid) =>
            luid != null && _membersToSyncIndex.ContainsByLuid(luid) && _membersToSyncIndex.GetByLuid(luid).IsCrypt;

        private bool IsCrypt(string luid, string path) => IsCryptContainerByLuid(luid) || IsContainedByPathOfCryptEntry(path);

        private bool IsContainedByPathOfCryptEntry(string path) =>
            _membersToSyncIndex.Entries.Any(e => _pathComparisonService.IsSubPath(e.Path, path) && e.IsCrypt);

        private bool IsCryptContainerByLuid(string luid) => _syncDataStore.ContainsContainer(luid);
    }
}

/*
 * Tracks members pending sync by luid and path, with an optional crypt flag. Lookups by luid tell
 * plain entries from crypt ones, and Clear empties the set.
 */
using Common.DB.Models;
using Common.Infrastructure;

namespace Sync.Synchronization
{
    public interface IMembersToSyncHandler
    {
        void AddMember(string luid, string path, bool isCrypt);

        void AddMember(string luid, string path);

        bool ContainsByPath(string path);

        bool RemoveByLuid(string luid);

        void Clear();

        bool ContainsPlainMemberByLuid(string luid);

        bool ContainsCryptMemberByLuid(string luid);
    }
}

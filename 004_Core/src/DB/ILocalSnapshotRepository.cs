/*
 * Queries and edits local member rows by id, by luid, or by parent and name. It also counts all
 * containers and synced containers, and lists the synced, failed and crypt entries. Single and
 * bulk writes return long results.
 */
using System.Collections.Generic;
using Common.DB.Models;

namespace Core.DB
{
    public interface ILocalSnapshotRepository
    {
        int GetContainerCount();
        int GetSyncedContainerCount();
        long Update(LocalMember model);
        /// <summary>
        /// Takes a nullable parent id, as GetByParentAndName and GetById also do.
        /// </summary>
        List<LocalMember> GetByParentId(long? parentId);
        /// <summary>
        /// Use it, if you know what you do...
        /// </summary>
        LocalMember GetByLuid(string luid);
        LocalMember GetByParentAndName(long? parentId, string name);
        LocalMember GetById(long? id);
        List<LocalMember> GetContainingChildrenRecursively(LocalMember member);
        /// <summary>
        /// Removes the rows under parentId; keyId and overflowId default to null when they are not
        /// given.
        /// </summary>
        void DeleteChildrenRecursively(long parentId, long? keyId = null, long? overflowId = null);
        long UpdateAll(IEnumerable<LocalMember> models);
        long Insert(LocalMember model);
        long Delete(LocalMember model);
        List<LocalMember> GetAll();
        string GetFullDbPath();
        void InitializeDatabase();
        List<LocalMember> GetListOfFailedLocalMembers();
        IReadOnlyCollection<LocalMember> GetSynced();
        /// <summary>
        /// Unlike the List-returning queries, the crypt views return IReadOnlyCollection of
        /// IReadonlyLocalMember.
        /// </summary>
        IReadOnlyCollection<IReadonlyLocalMember> GetAllCryptEntries();
        IReadOnlyCollection<IReadonlyLocalMember> GetCryptContainers();
    }
}

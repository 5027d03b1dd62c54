/*
 * Sync database operations that cover local members, addressed by long ids, and cloud members,
 * addressed by string pids. RunInTransaction takes an action and runs it inside a single
 * transaction. The pid-based insert-if-not-exists calls return long values.
 */
using Common.DB.Models.BaseModels;
using Common.DB.Models;
using System.Collections.Generic;
using System;

namespace Core.DB
{
    public interface ISyncDbContext
    {
        void InitializeDatabase();
        void RunInTransaction(Action action);
        /// <summary>
        /// Both generic inserts accept any BasePidModel type that has a parameterless constructor.
        /// </summary>
        long InsertIfNotExists<T>(T model) where T : BasePidModel, new();
        long InsertAllIfNotExists<T>(IEnumerable<T> models) where T : BasePidModel, new();
        void DeleteFromLocalMemberByIds(List<long> ids);
        void DeleteFromCloudMemberByPids(List<string> pids);
        void InvalidateChashesRecursivelyInLocalMember(List<LocalMember> localMembers);
        void Insert(BasePidModel member);
        void Update(BasePidModel member);
        void Delete(BasePidModel member);
        List<LocalMember> GetAllCryptLocalMember();
        void ResetSubscriptions();
        List<CloudMember> GetByParentPid(string parentPid);
        /// <summary>
        /// Local recursive deletes key on a long parent id, with optional long key and overflow
        /// ids; the cloud variant below uses string pids in the same positions.
        /// </summary>
        void DeleteLocalMemberChildrenRecursively(long parentId, long? keyId = null, long? overflowId = null);
        void DeleteCloudMemberChildrenRecursively(string parentPid, string keyPid = null, string overflowPid = null);
        void CreateUncheckedToCheckedSubscriptionFor(LocalMember localMember);
        List<LocalMember> GetRootCandidates();
        List<LocalMember> GetByParentId(long parentId);
        LocalMember GetByParentAndName(long parentId, string name);
    }
}

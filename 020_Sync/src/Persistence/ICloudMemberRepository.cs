/*
 * Declares storage operations for cloud members: insert, update one or many, fetch all ordered by
 * parent pid, and delete by id, pid, sets of either, recursively under a parent, or by the
 * pending-deletion flag.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Common.Infrastructure;

namespace Sync.Persistence;

[NoIocRegistrationRequired]
public interface ICloudMemberRepository
{
    void DeleteChildrenRecursively(string parentPid, string keyPid, string overflowPid);
    void DeleteByPid(string pid);
    void DeleteByPids(string[] pids);
    List<CloudMember> GetAllOrderedByParentPid();
    void DeleteByIds(List<long> cloudMemberIds);
    void DeleteById(long cloudMemberId);
    void Insert(CloudMember cloudMember);
    void Update(CloudMember cloudMember);
    void UpdateAll(List<CloudMember> cloudMember);
    void DeleteAllWithDeletionPendingTrue();
}

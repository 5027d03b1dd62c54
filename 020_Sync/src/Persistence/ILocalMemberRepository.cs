/*
 * Declares storage operations for local members: insert returning a long, update one or many,
 * delete by id or ids, fetch all ordered by parent id, lookups by luid, and crypt member ids and
 * the last used id.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Common.Infrastructure;

namespace Sync.Persistence;

[NoIocRegistrationRequired]
public interface ILocalMemberRepository
{
    void DeleteById(long localMemberId);
    void Update(LocalMember localMember);
    void DeleteByIds(long[] longs);
    long Insert(LocalMember member);
    void UpdateAll(List<LocalMember> localMembers);
    List<LocalMember> GetAllOrderedByParentId();
    IList<long> GetAllCryptMemberIds();
    long GetLastUsedId();
    LocalMember FindByLuid(string luid);
    IList<LocalMember> FindAllByLuids(IEnumerable<string> luidsToCheck);
}

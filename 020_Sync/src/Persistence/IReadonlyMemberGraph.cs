/*
 * Declares read access to a graph of local members, cloud members and crypt containers. Local
 * members are found by id, pid or luid, cloud members by id or pid, and containers by id or luid,
 * each with a Contains check alongside the Get. Root, parent and child queries navigate each tree,
 * and the Of methods cross from a cloud member to its local member and back.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Common.Infrastructure;

namespace Sync.Persistence;

[NoIocRegistrationRequired]
public interface IReadonlyMemberGraph
{
    bool HasLocalMemberRoot { get; }
    bool HasCloudMemberRoot { get; }

    long Size { get; }

    LocalMember GetLocalMemberRoot();
    IReadOnlyCollection<LocalMember> GetLocalMembers();
    LocalMember GetLocalMemberById(long id);
    LocalMember GetLocalMemberByPid(string pid);
    LocalMember GetLocalMemberByLuid(string luid);
    bool HasChildren(IReadonlyLocalMember localMember);
    LocalMember GetParentOf(IReadonlyLocalMember localMember);
    IReadOnlyList<IReadonlyLocalMember> GetChildrenOf(IReadonlyLocalMember localMember);
    bool ContainsLocalMemberById(long id);
    bool ContainsLocalMemberByPid(string pid);
    bool ContainsLocalMemberByLuid(string luid);

    CloudMember GetCloudMemberRoot();
    IReadOnlyCollection<CloudMember> GetCloudMembers();
    CloudMember GetCloudMemberById(long id);
    CloudMember GetCloudMemberByPid(string pid);
    /// <summary>
    /// Unlike the local overloads, HasChildren and GetParentOf for cloud members take the writable
    /// CloudMember, while GetChildrenOf takes IReadonlyCloudMember.
    /// </summary>
    bool HasChildren(CloudMember cloudMember);
    IReadOnlyList<IReadonlyCloudMember> GetChildrenOf(IReadonlyCloudMember cloudMember);
    CloudMember GetParentOf(CloudMember cloudMember);
    bool ContainsCloudMemberById(long id);
    bool ContainsCloudMemberByPid(string pid);

    /// <summary>
    /// The Contains and Get Of methods come in pairs for each direction, so a caller can test for a
    /// counterpart before fetching it.
    /// </summary>
    bool ContainsLocalMemberOf(CloudMember cloudMember);
    LocalMember GetLocalMemberOf(CloudMember cloudMember);
    bool ContainsCloudMemberOf(IReadonlyLocalMember localMember);
    CloudMember GetCloudMemberOf(IReadonlyLocalMember localMember);

    IReadOnlyCollection<CryptContainer> GetContainers();
    CryptContainer GetContainerById(long id);
    CryptContainer GetContainerByLuid(string luid);
    bool ContainsContainerById(long id);
    bool ContainsContainerByLuid(string luid);
}

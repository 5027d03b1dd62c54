/*
 * Keeps local members, cloud members and crypt containers in memory, each kind in its own store,
 * and answers every IMemberGraph call from them. Single-member lookups by Id, Pid or Luid test the
 * matching Contains method first and turn a miss into a not-found exception; GetCloudMemberOf is
 * the one that returns null instead. Local parents are found through the numeric ParentId and
 * cloud parents through ParentPid. A local member is paired with a cloud member when both carry
 * the same Pid. Inserts, updates and deletes go straight to the stores, with no checks at this
 * level.
 */
using Common.DB.Models;
using Sync.Persistence.Exceptions;
using Sync.Persistence.MemberStores;

namespace Sync.Persistence;

public class MemberGraph : IMemberGraph
{
    /// <summary>
    /// The stores are private and created with the graph, so every change to them passes through
    /// the methods of this class.
    /// </summary>
    private readonly CloudMemberStore _cloudMemberStore = new();
    private readonly ContainerStore _containerStore = new();
    private readonly LocalMemberStore _localMemberStore = new();

    public bool HasLocalMemberRoot => _localMemberStore.HasRoot;
    public bool HasCloudMemberRoot => _cloudMemberStore.HasRoot;
    /// <summary>
    /// Counts local and cloud members together and leaves containers out: 3 local members, 2 cloud
    /// members and 4 containers give a Size of 5.
    /// </summary>
    public long Size => _cloudMemberStore.Count + _localMemberStore.Count;

    /// <summary>
    /// Returns the store's root as is without consulting HasLocalMemberRoot, so test that flag
    /// first when the root may not have been set.
    /// </summary>
    public LocalMember GetLocalMemberRoot()
    {
        return _localMemberStore.Root;
    }

    public IReadOnlyCollection<LocalMember> GetLocalMembers()
    {
        return _localMemberStore.LocalMembers;
    }

    public LocalMember GetLocalMemberById(long id)
    {
        // The Contains guard makes a missing Id throw LocalMemberNotFoundByIdException; the Pid,
        // Luid, cloud and container lookups below follow the same pattern.
        if (!ContainsLocalMemberById(id)) throw new LocalMemberNotFoundByIdException(id);
        return _localMemberStore.GetById(id);
    }

    public LocalMember GetLocalMemberByPid(string pid)
    {
        if (!ContainsLocalMemberByPid(pid)) throw new LocalMemberNotFoundByPidException(pid);
        return _localMemberStore.GetByPid(pid);
    }

    public LocalMember GetLocalMemberByLuid(string luid)
    {
        if (!ContainsLocalMemberByLuid(luid)) throw new LocalMemberNotFoundByLuidException(luid);
        return _localMemberStore.GetByLuid(luid);
    }

    public bool HasChildren(IReadonlyLocalMember localMember)
    {
        return _localMemberStore.HasChildren(localMember);
    }

    public LocalMember GetParentOf(IReadonlyLocalMember localMember)
    {
        // A member without ParentId throws LocalMemberConstraintViolationException. A ParentId
        // that is absent from the graph throws LocalMemberNotFoundByIdException through
        // GetLocalMemberById.
        if (!localMember.ParentId.HasValue) throw new LocalMemberConstraintViolationException();
        return GetLocalMemberById(localMember.ParentId.Value);
    }

    public IReadOnlyList<IReadonlyLocalMember> GetChildrenOf(IReadonlyLocalMember localMember)
    {
        // Local children are keyed by the parent's numeric Id.
        return _localMemberStore.GetChildrenByParentId(localMember.Id);
    }

    public bool ContainsLocalMemberById(long id)
    {
        return _localMemberStore.ContainsById(id);
    }

    public bool ContainsLocalMemberByPid(string pid)
    {
        return _localMemberStore.ContainsByPid(pid);
    }

    public bool ContainsLocalMemberByLuid(string luid)
    {
        return _localMemberStore.ContainsByLuid(luid);
    }

    public CloudMember GetCloudMemberRoot()
    {
        return _cloudMemberStore.Root;
    }

    public IReadOnlyCollection<CloudMember> GetCloudMembers()
    {
        return _cloudMemberStore.CloudMembers;
    }

    public CloudMember GetCloudMemberById(long id)
    {
        if (!ContainsCloudMemberById(id)) throw new CloudMemberNotFoundByIdException(id);
        return _cloudMemberStore.GetById(id);
    }

    public CloudMember GetCloudMemberByPid(string pid)
    {
        if (!ContainsCloudMemberByPid(pid)) throw new CloudMemberNotFoundByPidException(pid);
        return _cloudMemberStore.GetByPid(pid);
    }

    public bool HasChildren(CloudMember cloudMember)
    {
        return _cloudMemberStore.HasChildren(cloudMember);
    }

    public IReadOnlyList<IReadonlyCloudMember> GetChildrenOf(IReadonlyCloudMember cloudMember)
    {
        // Cloud children are keyed by the parent's Pid, the same link that GetParentOf follows
        // back through ParentPid.
        return _cloudMemberStore.GetChildrenByParentId(cloudMember.Pid);
    }

    public CloudMember GetParentOf(CloudMember cloudMember)
    {
        // A null or empty ParentPid throws with the member's Id in the message, and an unknown
        // ParentPid throws CloudMemberNotFoundByPidException.
        if (string.IsNullOrEmpty(cloudMember.ParentPid)) throw new CloudMemberConstraintViolationException("Cloud Member has no ParentPid. CloudMemberId: " + cloudMember.Id);
        return GetCloudMemberByPid(cloudMember.ParentPid);
    }

    public bool ContainsCloudMemberById(long id)
    {
        return _cloudMemberStore.ContainsById(id);
    }

    public bool ContainsCloudMemberByPid(string pid)
    {
        return _cloudMemberStore.ContainsByPid(pid);
    }

    public bool ContainsLocalMemberOf(CloudMember cloudMember)
    {
        // A cloud member's local counterpart is the local member with the same Pid.
        return _localMemberStore.ContainsByPid(cloudMember.Pid);
    }

    public LocalMember GetLocalMemberOf(CloudMember cloudMember)
    {
        if (!ContainsLocalMemberOf(cloudMember)) throw new LocalMemberNotFoundByPidException(cloudMember.Pid);
        return _localMemberStore.GetByPid(cloudMember.Pid);
    }

    public bool ContainsCloudMemberOf(IReadonlyLocalMember localMember)
    {
        return _cloudMemberStore.ContainsByPid(localMember.Pid);
    }

    public CloudMember? GetCloudMemberOf(IReadonlyLocalMember localMember)
    {
        // Unlike GetLocalMemberOf, a missing counterpart yields null rather than an exception.
        if (!ContainsCloudMemberOf(localMember)) return null;
        return _cloudMemberStore.GetByPid(localMember.Pid);
    }

    /// <summary>
    /// Root handling is left entirely to the stores.
    /// </summary>
    public void SetRoot(LocalMember localMember)
    {
        _localMemberStore.SetRoot(localMember);
    }

    public void SetRoot(CloudMember cloudMember)
    {
        _cloudMemberStore.SetRoot(cloudMember);
    }

    public void Insert(LocalMember localMember)
    {
        // No uniqueness or existence checks happen here, so whatever the store accepts goes in as
        // given.
        _localMemberStore.Insert(localMember);
    }

    public void Update(LocalMember localMember)
    {
        _localMemberStore.Update(localMember);
    }

    public void Delete(IReadonlyLocalMember localMember)
    {
        _localMemberStore.Delete(localMember);
    }

    public void Insert(CloudMember cloudMember)
    {
        _cloudMemberStore.Insert(cloudMember);
    }

    public void Insert(CryptContainer container)
    {
        _containerStore.Insert(container);
    }

    public void Delete(CryptContainer container)
    {
        _containerStore.Delete(container);
    }

    public void Update(CloudMember cloudMember)
    {
        _cloudMemberStore.Update(cloudMember);
    }

    public void Delete(IReadonlyCloudMember cloudMember)
    {
        _cloudMemberStore.Delete(cloudMember);
    }

    public IReadOnlyCollection<CryptContainer> GetContainers()
    {
        return _containerStore.Containers;
    }

    public CryptContainer GetContainerById(long id)
    {
        if (!ContainsContainerById(id)) throw new ContainerNotFoundByIdException(id);
        return _containerStore.GetById(id);
    }

    public CryptContainer GetContainerByLuid(string luid)
    {
        if (!ContainsContainerByLuid(luid)) throw new ContainerNotFoundByLuidException(luid);
        return _containerStore.GetByLuid(luid);
    }

    public bool ContainsContainerByLuid(string luid)
    {
        return _containerStore.ContainsByLuid(luid);
    }

    public bool ContainsContainerById(long id)
    {
        return _containerStore.ContainsById(id);
    }

    public void Clear()
    {
        // All three stores are emptied together, containers included.
        _localMemberStore.Clear();
        _cloudMemberStore.Clear();
        _containerStore.Clear();
    }
}

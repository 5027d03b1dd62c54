/*
 * Wraps another IMemberGraph, passing every read straight through and enforcing integrity rules on
 * writes. Each Insert, Update and Delete first checks the wrapped graph through this class's own
 * Contains and Get methods. It throws a specific exception from Sync.Persistence.Exceptions on the
 * first broken rule, and only then forwards the call, so a rejected write leaves the wrapped graph
 * untouched. The rules cover nonzero Ids, unique Id, Pid and Luid among local members, unique Id
 * and Pid among cloud members, and a required, unique Luid among containers. A local member's
 * children must also be deleted before the member itself.
 */
using Common.DB.Models;
using Sync.Persistence.Exceptions;

namespace Sync.Persistence;

public class ConstrainedMemberGraph : IMemberGraph
{
    /// <summary>
    /// The wrapped graph holds all data and this class keeps no state of its own, so every check
    /// sees exactly what the wrapped graph reports at that moment.
    /// </summary>
    private readonly IMemberGraph _memberGraph;

    public ConstrainedMemberGraph(IMemberGraph memberGraph)
    {
        _memberGraph = memberGraph;
    }

    /// <summary>
    /// Size, the root flags, all lookups, SetRoot and Clear are forwarded unchanged; SetRoot
    /// receives none of the checks that the Insert methods apply.
    /// </summary>
    public long Size => _memberGraph.Size;
    public bool HasLocalMemberRoot => _memberGraph.HasLocalMemberRoot;
    public bool HasCloudMemberRoot => _memberGraph.HasCloudMemberRoot;

    public LocalMember GetLocalMemberRoot()
    {
        return _memberGraph.GetLocalMemberRoot();
    }

    public IReadOnlyCollection<LocalMember> GetLocalMembers()
    {
        return _memberGraph.GetLocalMembers();
    }

    public CloudMember GetCloudMemberRoot()
    {
        return _memberGraph.GetCloudMemberRoot();
    }

    public IReadOnlyCollection<CloudMember> GetCloudMembers()
    {
        return _memberGraph.GetCloudMembers();
    }

    public LocalMember GetLocalMemberById(long id)
    {
        return _memberGraph.GetLocalMemberById(id);
    }

    public LocalMember GetLocalMemberByPid(string pid)
    {
        return _memberGraph.GetLocalMemberByPid(pid);
    }

    public LocalMember GetLocalMemberByLuid(string luid)
    {
        return _memberGraph.GetLocalMemberByLuid(luid);
    }

    public bool HasChildren(IReadonlyLocalMember localMember)
    {
        return _memberGraph.HasChildren(localMember);
    }

    public LocalMember GetParentOf(IReadonlyLocalMember localMember)
    {
        return _memberGraph.GetParentOf(localMember);
    }

    public IReadOnlyList<IReadonlyLocalMember> GetChildrenOf(IReadonlyLocalMember localMember)
    {
        return _memberGraph.GetChildrenOf(localMember);
    }

    public bool ContainsLocalMemberById(long id)
    {
        return _memberGraph.ContainsLocalMemberById(id);
    }

    public bool ContainsLocalMemberByPid(string pid)
    {
        return _memberGraph.ContainsLocalMemberByPid(pid);
    }

    public bool ContainsLocalMemberByLuid(string luid)
    {
        return _memberGraph.ContainsLocalMemberByLuid(luid);
    }

    public CloudMember GetCloudMemberById(long id)
    {
        return _memberGraph.GetCloudMemberById(id);
    }

    public CloudMember GetCloudMemberByPid(string pid)
    {
        return _memberGraph.GetCloudMemberByPid(pid);
    }

    public bool HasChildren(CloudMember cloudMember)
    {
        return _memberGraph.HasChildren(cloudMember);
    }

    public IReadOnlyList<IReadonlyCloudMember> GetChildrenOf(IReadonlyCloudMember cloudMember)
    {
        return _memberGraph.GetChildrenOf(cloudMember);
    }

    public CloudMember GetParentOf(CloudMember cloudMember)
    {
        return _memberGraph.GetParentOf(cloudMember);
    }

    public bool ContainsCloudMemberById(long id)
    {
        return _memberGraph.ContainsCloudMemberById(id);
    }

    public bool ContainsCloudMemberByPid(string pid)
    {
        return _memberGraph.ContainsCloudMemberByPid(pid);
    }

    public bool ContainsLocalMemberOf(CloudMember cloudMember)
    {
        return _memberGraph.ContainsLocalMemberOf(cloudMember);
    }

    public LocalMember GetLocalMemberOf(CloudMember cloudMember)
    {
        return _memberGraph.GetLocalMemberOf(cloudMember);
    }

    public bool ContainsCloudMemberOf(IReadonlyLocalMember localMember)
    {
        return _memberGraph.ContainsCloudMemberOf(localMember);
    }

    public CloudMember? GetCloudMemberOf(IReadonlyLocalMember localMember)
    {
        return _memberGraph.GetCloudMemberOf(localMember);
    }

    public void SetRoot(LocalMember localMember)
    {
        _memberGraph.SetRoot(localMember);
    }

    public void SetRoot(CloudMember cloudMember)
    {
        _memberGraph.SetRoot(cloudMember);
    }

    public void Insert(LocalMember localMember)
    {
        // Checks run in order and the first failure wins: zero Id, then duplicate Id, then
        // duplicate Pid, then duplicate Luid. For example, a member with Id 0 whose Pid is already
        // in use throws MemberIdZeroException, not the Pid violation.
        if (localMember.Id == 0) throw new MemberIdZeroException();
        if (ContainsLocalMemberById(localMember.Id)) throw new LocalMemberUniqueIdConstraintViolationException(localMember.Id);
        // A null or empty Pid is exempt from the uniqueness test, so any number of local members
        // may lack one; the Luid test on the next line works the same way.
        if (!string.IsNullOrEmpty(localMember.Pid) && ContainsLocalMemberByPid(localMember.Pid)) throw new LocalMemberUniquePidConstraintViolationException(localMember.Pid);
        if (!string.IsNullOrEmpty(localMember.Luid) && ContainsLocalMemberByLuid(localMember.Luid)) throw new LocalMemberUniqueLuidConstraintViolationException(localMember.Luid);
        _memberGraph.Insert(localMember);
    }

    public void Update(LocalMember localMember)
    {
        // The member must already exist under its Id, so Update never brings a new Id into the
        // graph.
        if (!ContainsLocalMemberById(localMember.Id)) throw new LocalMemberNotFoundByIdException(localMember.Id);
        // Keeping an unchanged Pid or Luid is allowed, because the helpers ignore a match that
        // belongs to the member's own Id.
        if (PidAlreadyUsedByOtherLocalMember(localMember)) throw new LocalMemberUniquePidConstraintViolationException(localMember.Pid);
        if (LuidAlreadyUsedByOtherLocalMember(localMember)) throw new LocalMemberUniqueLuidConstraintViolationException(localMember.Luid);
        _memberGraph.Update(localMember);
    }

    public void Delete(IReadonlyLocalMember localMember)
    {
        if (!ContainsLocalMemberById(localMember.Id)) throw new LocalMemberNotFoundByIdException(localMember.Id);
        // A local member that still has children is refused, so a subtree has to be removed from
        // the deepest level upward.
        if (HasChildren(localMember)) throw new LocalMemberDeleteAllChildrenBeforeParentConstraintViolationException();
        _memberGraph.Delete(localMember);
    }

    public void Insert(CloudMember cloudMember)
    {
        // Cloud members follow the local rules for Id and Pid; there is no Luid test for them.
        if (cloudMember.Id == 0) throw new MemberIdZeroException();
        if (ContainsCloudMemberById(cloudMember.Id)) throw new CloudMemberUniqueIdConstraintViolationException(cloudMember.Id);
        if (!string.IsNullOrEmpty(cloudMember.Pid) && ContainsCloudMemberByPid(cloudMember.Pid)) throw new CloudMemberUniquePidConstraintViolationException(cloudMember.Pid);
        _memberGraph.Insert(cloudMember);
    }

    public void Update(CloudMember cloudMember)
    {
        // As with local members, the Id must exist, and a Pid held by that same Id is not a
        // conflict.
        if (!ContainsCloudMemberById(cloudMember.Id)) throw new CloudMemberNotFoundByIdException(cloudMember.Id);
        if (PidAlreadyUsedByOtherCloudMember(cloudMember)) throw new CloudMemberUniquePidConstraintViolationException(cloudMember.Pid);
        _memberGraph.Update(cloudMember);
    }

    public void Delete(IReadonlyCloudMember cloudMember)
    {
        // The only requirement for deleting a cloud member is that its Id is present.
        if (!ContainsCloudMemberById(cloudMember.Id)) throw new CloudMemberNotFoundByIdException(cloudMember.Id);
        _memberGraph.Delete(cloudMember);
    }

    public void Insert(CryptContainer container)
    {
        // A container with Id 0 gets the same MemberIdZeroException as members. Unlike members, a
        // container must have a Luid, and that Luid must be unique: inserting a second container
        // with a Luid already present throws ContainerUniqueLuidConstraintViolationException.
        if (container.Id == 0) throw new MemberIdZeroException();
        if (string.IsNullOrEmpty(container.Luid)) throw new ContainerLuidNullOrEmptyConstraintViolationException();
        if (ContainsContainerByLuid(container.Luid)) throw new ContainerUniqueLuidConstraintViolationException(container.Luid);
        _memberGraph.Insert(container);
    }

    public void Delete(CryptContainer container)
    {
        // Deleting a container requires its Id to be present.
        if (!ContainsContainerById(container.Id)) throw new ContainerNotFoundByIdException(container.Id);
        _memberGraph.Delete(container);
    }

    public IReadOnlyCollection<CryptContainer> GetContainers()
    {
        return _memberGraph.GetContainers();
    }

    public CryptContainer GetContainerById(long id)
    {
        return _memberGraph.GetContainerById(id);
    }

    public CryptContainer GetContainerByLuid(string luid)
    {
        return _memberGraph.GetContainerByLuid(luid);
    }

    public bool ContainsContainerById(long id)
    {
        return _memberGraph.ContainsContainerById(id);
    }

    public bool ContainsContainerByLuid(string luid)
    {
        return _memberGraph.ContainsContainerByLuid(luid);
    }

    public void Clear()
    {
        _memberGraph.Clear();
    }

    /// <summary>
    /// True only when the Pid is non-empty, is present in the graph, and belongs to a member with a
    /// different Id. For example, updating Id 7 with Pid x gives false if Id 7 already holds x, and
    /// true if Id 9 holds it. The Contains test comes before the Get, so the lookup runs only on a
    /// Pid known to be present.
    /// </summary>
    private bool PidAlreadyUsedByOtherLocalMember(LocalMember localMember)
    {
        return !string.IsNullOrEmpty(localMember.Pid)
               && ContainsLocalMemberByPid(localMember.Pid)
               && GetLocalMemberByPid(localMember.Pid).Id != localMember.Id;
    }

    /// <summary>
    /// Same three-step test as the Pid helper, applied to Luid among local members.
    /// </summary>
    private bool LuidAlreadyUsedByOtherLocalMember(LocalMember localMember)
    {
        return !string.IsNullOrEmpty(localMember.Luid)
               && ContainsLocalMemberByLuid(localMember.Luid)
               && GetLocalMemberByLuid(localMember.Luid).Id != localMember.Id;
    }

    /// <summary>
    /// Same three-step test, applied to Pid among cloud members.
    /// </summary>
    private bool PidAlreadyUsedByOtherCloudMember(CloudMember cloudMember)
    {
        return !string.IsNullOrEmpty(cloudMember.Pid)
               && ContainsCloudMemberByPid(cloudMember.Pid)
               && GetCloudMemberByPid(cloudMember.Pid).Id != cloudMember.Id;
    }
}

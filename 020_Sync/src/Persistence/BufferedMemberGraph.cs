/*
 * Presents a member graph whose reads include changes that have not been saved yet. Insert, Update
 * and Delete go only to a buffer. Reads find members in the stored graph and then return the
 * buffer's version of each id, passing the stored graph along on every Read call. Existence checks
 * let the buffer decide once it holds an id, and otherwise fall back to the stored graph or to the
 * buffer's pid and luid lookups. SaveChanges hands the buffered changes to the stored graph
 * through OutputInto.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Sync.Persistence.MemberBuffer;

namespace Sync.Persistence;

public class BufferedMemberGraph : IBufferedMemberGraph
{
    /// <summary>
    /// Holds pending inserts, updates and deletes of local members, cloud members and containers;
    /// every read method passes it the stored graph along with the id.
    /// </summary>
    private readonly IMemberBuffer _memberBuffer;
    private readonly IMemberGraph _memberGraph;

    public BufferedMemberGraph(IMemberGraph memberGraph, IMemberBuffer memberBuffer)
    {
        _memberGraph = memberGraph;
        _memberBuffer = memberBuffer;
    }

    /// <summary>
    /// Counts the stored members and adjusts by the buffer's tallies, e.g. 10 stored, 3 buffered
    /// inserts and 1 buffered delete give 10 + 3 - 1 = 12.
    /// </summary>
    public long Size => _memberGraph.Size +
                        _memberBuffer.GetCountInserted() -
                        _memberBuffer.GetCountDeleted();

    /// <summary>
    /// Root presence is read from the stored graph, which is where SetRoot writes directly.
    /// </summary>
    public bool HasLocalMemberRoot => _memberGraph.HasLocalMemberRoot;
    public bool HasCloudMemberRoot => _memberGraph.HasCloudMemberRoot;

    public LocalMember GetLocalMemberRoot()
    {
        // The root's id comes from the stored graph; the returned object is the buffer's read of
        // that id.
        return _memberBuffer.ReadLocalMember(_memberGraph.GetLocalMemberRoot().Id, _memberGraph);
    }

    public IReadOnlyCollection<LocalMember> GetLocalMembers()
    {
        // The stored graph's members decide which entries appear, one per stored member, each
        // replaced by the buffer's read of its id; ToList runs all the reads at call time.
        return _memberGraph.GetLocalMembers()
            .Select(member => _memberBuffer.ReadLocalMember(member.Id, _memberGraph))
            .ToList();
    }

    public CloudMember GetCloudMemberRoot()
    {
        return _memberBuffer.ReadCloudMember(_memberGraph.GetCloudMemberRoot().Id, _memberGraph);
    }

    public IReadOnlyCollection<CloudMember> GetCloudMembers()
    {
        return _memberGraph.GetCloudMembers()
            .Select(member => _memberBuffer.ReadCloudMember(member.Id, _memberGraph))
            .ToList();
    }

    public LocalMember GetLocalMemberById(long id)
    {
        return _memberBuffer.ReadLocalMember(id, _memberGraph);
    }

    public LocalMember GetLocalMemberByPid(string pid)
    {
        // The pid is resolved through the stored graph, and the buffer then supplies the member
        // for the id found there.
        LocalMember localMember = _memberGraph.GetLocalMemberByPid(pid);
        return _memberBuffer.ReadLocalMember(localMember.Id, _memberGraph);
    }

    public LocalMember GetLocalMemberByLuid(string luid)
    {
        LocalMember localMember = _memberGraph.GetLocalMemberByLuid(luid);
        return _memberBuffer.ReadLocalMember(localMember.Id, _memberGraph);
    }

    public bool HasChildren(IReadonlyLocalMember localMember)
    {
        // When the stored graph lists children, the answer is true if at least one child is either
        // not buffered, or buffered but not deleted; for example, stored children 5 and 6, both
        // buffered as deleted, give false. Only when the stored graph lists no children is the
        // buffer asked about children it holds.
        return _memberGraph.HasChildren(localMember)
            ? _memberGraph.GetChildrenOf(localMember)
                .Any(member => !_memberBuffer.IsBufferedLocalMember(member.Id)
                               || !_memberBuffer.IsDeletedLocalMember(member.Id))
            : _memberBuffer.HasBufferedChildren(localMember);
    }

    public LocalMember GetParentOf(IReadonlyLocalMember localMember)
    {
        LocalMember parent = _memberGraph.GetParentOf(localMember);
        return _memberBuffer.ReadLocalMember(parent.Id, _memberGraph);
    }

    public IReadOnlyList<IReadonlyLocalMember> GetChildrenOf(IReadonlyLocalMember localMember)
    {
        return _memberGraph.GetChildrenOf(localMember)
            .Select(member => _memberBuffer.ReadLocalMember(member.Id, _memberGraph))
            .ToList();
    }

    public bool ContainsLocalMemberById(long id)
    {
        // Once the buffer holds the id, its deleted flag alone decides; the stored graph is
        // consulted only for ids the buffer does not hold.
        return _memberBuffer.IsBufferedLocalMember(id)
            ? !_memberBuffer.IsDeletedLocalMember(id)
            : _memberGraph.ContainsLocalMemberById(id);
    }

    public bool ContainsLocalMemberByPid(string pid)
    {
        // A pid known to the stored graph counts as present unless the buffer holds that member's
        // id marked deleted; an unknown pid is looked up among buffered members by pid.
        if (_memberGraph.ContainsLocalMemberByPid(pid))
        {
            LocalMember localMember = _memberGraph.GetLocalMemberByPid(pid);
            return !_memberBuffer.IsBufferedLocalMember(localMember.Id) ||
                   !_memberBuffer.IsDeletedLocalMember(localMember.Id);
        }

        return _memberBuffer.IsBufferedLocalMemberByPid(pid);
    }

    public bool ContainsLocalMemberByLuid(string luid)
    {
        if (_memberGraph.ContainsLocalMemberByLuid(luid))
        {
            LocalMember localMember = _memberGraph.GetLocalMemberByLuid(luid);
            return !_memberBuffer.IsBufferedLocalMember(localMember.Id) ||
                   !_memberBuffer.IsDeletedLocalMember(localMember.Id);
        }

        return _memberBuffer.IsBufferedLocalMemberByLuid(luid);
    }

    public CloudMember GetCloudMemberById(long id)
    {
        return _memberBuffer.ReadCloudMember(id, _memberGraph);
    }

    public CloudMember GetCloudMemberByPid(string pid)
    {
        CloudMember cloudMember = _memberGraph.GetCloudMemberByPid(pid);
        return _memberBuffer.ReadCloudMember(cloudMember.Id, _memberGraph);
    }

    public bool HasChildren(CloudMember cloudMember)
    {
        // Follows the same rule as the local overload, using the buffer's cloud member flags.
        return _memberGraph.HasChildren(cloudMember)
            ? _memberGraph.GetChildrenOf(cloudMember)
                .Any(member => !_memberBuffer.IsBufferedCloudMember(member.Id)
                               || !_memberBuffer.IsDeletedCloudMember(member.Id))
            : _memberBuffer.HasBufferedChildren(cloudMember);
    }

    public IReadOnlyList<IReadonlyCloudMember> GetChildrenOf(IReadonlyCloudMember cloudMember)
    {
        return _memberGraph.GetChildrenOf(cloudMember)
            .Select(member => _memberBuffer.ReadCloudMember(member.Id, _memberGraph))
            .ToList();
    }

    public CloudMember GetParentOf(CloudMember cloudMember)
    {
        CloudMember parent = _memberGraph.GetParentOf(cloudMember);
        return _memberBuffer.ReadCloudMember(parent.Id, _memberGraph);
    }

    public bool ContainsCloudMemberById(long id)
    {
        return _memberBuffer.IsBufferedCloudMember(id)
            ? !_memberBuffer.IsDeletedCloudMember(id)
            : _memberGraph.ContainsCloudMemberById(id);
    }

    public bool ContainsCloudMemberByPid(string pid)
    {
        if (_memberGraph.ContainsCloudMemberByPid(pid))
        {
            CloudMember cloudMember = _memberGraph.GetCloudMemberByPid(pid);
            return !_memberBuffer.IsBufferedCloudMember(cloudMember.Id) ||
                   !_memberBuffer.IsDeletedCloudMember(cloudMember.Id);
        }

        return _memberBuffer.IsBufferedCloudMemberByPid(pid);
    }

    public bool ContainsLocalMemberOf(CloudMember cloudMember)
    {
        // A stored local counterpart counts unless the buffer marks it deleted.
        if (_memberGraph.ContainsLocalMemberOf(cloudMember))
        {
            LocalMember localMember = _memberGraph.GetLocalMemberOf(cloudMember);
            return !_memberBuffer.IsBufferedLocalMember(localMember.Id) ||
                   !_memberBuffer.IsDeletedLocalMember(localMember.Id);
        }

        // The buffer fallback searches local members by the cloud member's Pid, so a buffered
        // local member counts when it shares that Pid.
        return _memberBuffer.IsBufferedLocalMemberByPid(cloudMember.Pid);
    }

    public LocalMember GetLocalMemberOf(CloudMember cloudMember)
    {
        LocalMember localMember = _memberGraph.GetLocalMemberOf(cloudMember);
        return _memberBuffer.ReadLocalMember(localMember.Id, _memberGraph);
    }

    public bool ContainsCloudMemberOf(IReadonlyLocalMember localMember)
    {
        if (_memberGraph.ContainsCloudMemberOf(localMember))
        {
            CloudMember cloudMember = _memberGraph.GetCloudMemberOf(localMember);
            return !_memberBuffer.IsBufferedCloudMember(cloudMember.Id) ||
                   !_memberBuffer.IsDeletedCloudMember(cloudMember.Id);
        }

        // Mirrors the local case: the buffered cloud member is matched by the local member's Pid.
        return _memberBuffer.IsBufferedCloudMemberByPid(localMember.Pid);
    }

    public CloudMember GetCloudMemberOf(IReadonlyLocalMember localMember)
    {
        CloudMember cloudMember = _memberGraph.GetCloudMemberOf(localMember);
        return _memberBuffer.ReadCloudMember(cloudMember.Id, _memberGraph);
    }

    public void Delete(IReadonlyCloudMember cloudMember)
    {
        _memberBuffer.Delete(cloudMember);
    }

    public void Insert(CryptContainer container)
    {
        _memberBuffer.Insert(container);
    }

    public void Delete(CryptContainer container)
    {
        _memberBuffer.Delete(container);
    }

    /// <summary>
    /// Clear and SetRoot go to the stored graph directly and do not touch the buffer.
    /// </summary>
    public void Clear()
    {
        _memberGraph.Clear();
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
        _memberBuffer.Insert(localMember);
    }

    public void Update(LocalMember localMember)
    {
        _memberBuffer.Update(localMember);
    }

    public void Delete(IReadonlyLocalMember localMember)
    {
        _memberBuffer.Delete(localMember);
    }

    public void Insert(CloudMember cloudMember)
    {
        _memberBuffer.Insert(cloudMember);
    }

    public void Update(CloudMember cloudMember)
    {
        _memberBuffer.Update(cloudMember);
    }

    public IReadOnlyCollection<CryptContainer> GetContainers()
    {
        // Containers follow the same pattern as members: they are listed from the stored graph and
        // each is read back through the buffer by id.
        return _memberGraph.GetContainers()
            .Select(member => _memberBuffer.ReadContainer(member.Id, _memberGraph))
            .ToList();
    }

    public CryptContainer GetContainerById(long id)
    {
        return _memberBuffer.ReadContainer(id, _memberGraph);
    }

    public CryptContainer GetContainerByLuid(string luid)
    {
        CryptContainer cryptContainer = _memberGraph.GetContainerByLuid(luid);
        return _memberBuffer.ReadContainer(cryptContainer.Id, _memberGraph);
    }

    public bool ContainsContainerById(long id)
    {
        return _memberBuffer.IsBufferedContainer(id)
            ? !_memberBuffer.IsDeletedContainer(id)
            : _memberGraph.ContainsContainerById(id);
    }

    public bool ContainsContainerByLuid(string luid)
    {
        if (_memberGraph.ContainsContainerByLuid(luid))
        {
            CryptContainer container = _memberGraph.GetContainerByLuid(luid);
            // A stored container counts unless the buffer marks it deleted.
            return !_memberBuffer.IsBufferedContainer(container.Id) ||
                   !_memberBuffer.IsDeletedContainer(container.Id);
        }

        // A luid unknown to the stored graph is checked against the buffer's containers by luid.
        return _memberBuffer.IsBufferedContainer(luid);
    }

    public void SaveChanges()
    {
        _memberBuffer.OutputInto(_memberGraph);
    }
}

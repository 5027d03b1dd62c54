/*
 * Holds reads and edits of local members, cloud members and containers in memory, keyed by Id,
 * before writing them to a member graph. Read methods load an entry from the graph on first access
 * and mark it Read. Insert, Update and Delete change the entry's state and stamp it from one
 * shared counter. OutputInto replays each collection in stamp order, turning states into graph
 * Insert, Update or Delete calls. Objects passed in and handed back are clones of the buffered
 * nodes, so edits outside reach the buffer only through Update.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Sync.Persistence.Exceptions;

namespace Sync.Persistence.MemberBuffer;

public class MemberBuffer : IMemberBuffer
{
    /// <summary>
    /// Shared by all three collections. It advances on Insert, on the first Update of a Read entry
    /// and on Delete of a non-inserted entry. Entries loaded by reads keep 0, so they sort first.
    /// </summary>
    long _sequenceCounter = 0;

    /// <summary>
    /// An entry is removed only when an Inserted entry is deleted. Read, Updated and Deleted
    /// entries stay until the buffer is discarded.
    /// </summary>
    private readonly IDictionary<long, BufferEntry<LocalMember>> _localMembers =
        new Dictionary<long, BufferEntry<LocalMember>>();

    private readonly IDictionary<long, BufferEntry<CloudMember>> _cloudMembers =
        new Dictionary<long, BufferEntry<CloudMember>>();

    private readonly IDictionary<long, BufferEntry<CryptContainer>> _containers =
        new Dictionary<long, BufferEntry<CryptContainer>>();

    /// <summary>
    /// Node is the buffer's own copy, State decides what OutputInto sends to the graph, and
    /// SequenceNumber orders that output within one collection.
    /// </summary>
    private class BufferEntry<TMember>
    {
        public TMember Node { get; set; } = default!;
        public BufferState State { get; set; }
        public long SequenceNumber { get; set; }
    }

    /// <summary>
    /// Transitions: Read becomes Updated on Update; Read or Updated becomes Deleted on Delete;
    /// Inserted stays Inserted on Update and is dropped on Delete.
    /// </summary>
    private enum BufferState
    {
        Read,
        Inserted,
        Updated,
        Deleted
    }

    /// <summary>
    /// Only local and cloud members are counted; containers are left out of both totals.
    /// </summary>
    public long GetCountInserted()
    {
        return _localMembers.Count(kv => kv.Value.State == BufferState.Inserted) +
               _cloudMembers.Count(kv => kv.Value.State == BufferState.Inserted);
    }

    public long GetCountDeleted()
    {
        return _localMembers.Count(kv => kv.Value.State == BufferState.Deleted) +
               _cloudMembers.Count(kv => kv.Value.State == BufferState.Deleted);
    }

    public LocalMember ReadLocalMember(long id, IMemberGraph memberGraph)
    {
        // On a miss the entry is loaded from the graph, so a second read of the same id does not
        // query the graph again.
        if (!_localMembers.ContainsKey(id)) InputLocalMember(id, memberGraph);

        var entry = _localMembers[id];
        // Deleted entries are kept so that later reads fail here instead of reloading the member
        // from the graph.
        if (entry.State == BufferState.Deleted) throw new MemberDeletedException(id);
        return (entry.Node.Clone() as LocalMember)!;
    }

    public CloudMember ReadCloudMember(long id, IMemberGraph memberGraph)
    {
        if (!_cloudMembers.ContainsKey(id)) InputCloudMember(id, memberGraph);

        var entry = _cloudMembers[id];
        if (entry.State == BufferState.Deleted) throw new MemberDeletedException(id);
        return (entry.Node.Clone() as CloudMember)!;
    }

    public CryptContainer ReadContainer(long id, IMemberGraph memberGraph)
    {
        if (!_containers.ContainsKey(id)) InputContainer(id, memberGraph);

        var entry = _containers[id];
        if (entry.State == BufferState.Deleted) throw new MemberDeletedException(id);
        return (entry.Node.Clone() as CryptContainer)!;
    }

    public void Insert(LocalMember localMember)
    {
        // Any existing entry blocks the insert, including one that is only Read or already
        // Deleted.
        if (_localMembers.ContainsKey(localMember.Id)) throw new MemberAlreadyBufferedException(localMember.Id);
        _localMembers[localMember.Id] = new BufferEntry<LocalMember>
        {
            Node = (localMember.Clone() as LocalMember)!,
            State = BufferState.Inserted,
            SequenceNumber = _sequenceCounter++
        };
    }

    public void Insert(CloudMember cloudMember)
    {
        if (_cloudMembers.ContainsKey(cloudMember.Id)) throw new MemberAlreadyBufferedException(cloudMember.Id);
        _cloudMembers[cloudMember.Id] = new BufferEntry<CloudMember>
        {
            Node = (cloudMember.Clone() as CloudMember)!,
            State = BufferState.Inserted,
            SequenceNumber = _sequenceCounter++
        };
    }

    public void Insert(CryptContainer container)
    {
        if (_containers.ContainsKey(container.Id)) throw new MemberAlreadyBufferedException(container.Id);
        _containers[container.Id] = new BufferEntry<CryptContainer>
        {
            Node = (container.Clone() as CryptContainer)!,
            State = BufferState.Inserted,
            SequenceNumber = _sequenceCounter++
        };
    }

    public void Update(LocalMember localMember)
    {
        if (!_localMembers.ContainsKey(localMember.Id)) throw new MemberNotBufferedException(localMember.Id);
        if (_localMembers[localMember.Id].State == BufferState.Deleted) 
            throw new MemberDeletedException(localMember.Id);
        // The node is replaced in every non-deleted state. Only a Read entry also changes state
        // and takes a new stamp.
        _localMembers[localMember.Id].Node = (localMember.Clone() as LocalMember)!;
        // An Inserted entry stays Inserted, so output inserts the latest values. An Updated entry
        // keeps its first stamp: Update A (stamp 3), Update B (4), then Update A again leaves A at
        // 3.
        if (_localMembers[localMember.Id].State != BufferState.Read)
            return;
        _localMembers[localMember.Id].State = BufferState.Updated;
        _localMembers[localMember.Id].SequenceNumber = _sequenceCounter++;
    }

    public void Update(CloudMember cloudMember)
    {
        if (!_cloudMembers.ContainsKey(cloudMember.Id)) throw new MemberNotBufferedException(cloudMember.Id);
        if (_cloudMembers[cloudMember.Id].State == BufferState.Deleted) 
            throw new MemberDeletedException(cloudMember.Id);
        _cloudMembers[cloudMember.Id].Node = (cloudMember.Clone() as CloudMember)!;
        if (_cloudMembers[cloudMember.Id].State != BufferState.Read)
            return;
        _cloudMembers[cloudMember.Id].State = BufferState.Updated;
        _cloudMembers[cloudMember.Id].SequenceNumber = _sequenceCounter++;
    }

    public void Delete(IReadonlyLocalMember localMember)
    {
        if (!_localMembers.ContainsKey(localMember.Id)) throw new MemberNotBufferedException(localMember.Id);
        // The graph never saw an Inserted entry, so it is dropped. Insert then Delete therefore
        // produces no output.
        if (_localMembers[localMember.Id].State == BufferState.Inserted)
        {
            _localMembers.Remove(localMember.Id);
            return;
        }

        // Read and Updated entries become Deleted with a new stamp. Deleting an already Deleted
        // entry only re-stamps it.
        _localMembers[localMember.Id].State = BufferState.Deleted;
        _localMembers[localMember.Id].SequenceNumber = _sequenceCounter++;
    }

    public void Delete(IReadonlyCloudMember cloudMember)
    {
        if (!_cloudMembers.ContainsKey(cloudMember.Id)) throw new MemberNotBufferedException(cloudMember.Id);
        if (_cloudMembers[cloudMember.Id].State == BufferState.Inserted)
        {
            _cloudMembers.Remove(cloudMember.Id);
            return;
        }

        _cloudMembers[cloudMember.Id].State = BufferState.Deleted;
        _cloudMembers[cloudMember.Id].SequenceNumber = _sequenceCounter++;
    }

    public void Delete(CryptContainer container)
    {
        if (!_containers.ContainsKey(container.Id)) throw new MemberNotBufferedException(container.Id);
        if (_containers[container.Id].State == BufferState.Inserted)
        {
            _containers.Remove(container.Id);
            return;
        }

        _containers[container.Id].State = BufferState.Deleted;
        _containers[container.Id].SequenceNumber = _sequenceCounter++;
    }

    /// <summary>
    /// All local members go out first, then cloud members, then containers, each sorted by stamp.
    /// The buffer is not cleared afterwards.
    /// </summary>
    public void OutputInto(IMemberGraph memberGraph)
    {
        foreach (var entry in _localMembers.Values.OrderBy(entry => entry.SequenceNumber))
            OutputEntry(entry, memberGraph);
        foreach (var entry in _cloudMembers.Values.OrderBy(entry => entry.SequenceNumber))
            OutputEntry(entry, memberGraph);
        foreach (var entry in _containers.Values.OrderBy(entry => entry.SequenceNumber))
            OutputEntry(entry, memberGraph);
    }

    public bool IsBufferedLocalMember(long id)
    {
        return _localMembers.ContainsKey(id);
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for an id that is not buffered, so check
    /// IsBufferedLocalMember first.
    /// </summary>
    public bool IsDeletedLocalMember(long id)
    {
        return _localMembers[id].State == BufferState.Deleted;
    }

    public bool IsBufferedCloudMember(long id)
    {
        return _cloudMembers.ContainsKey(id);
    }

    public bool IsDeletedCloudMember(long id)
    {
        return _cloudMembers[id].State == BufferState.Deleted;
    }

    public bool IsBufferedContainer(long id)
    {
        return _containers.ContainsKey(id);
    }

    public bool IsDeletedContainer(long id)
    {
        return _containers[id].State == BufferState.Deleted;
    }

    /// <summary>
    /// This is a linear scan over every entry, Deleted ones included, so a deleted member still
    /// counts as buffered.
    /// </summary>
    public bool IsBufferedLocalMemberByPid(string pid)
    {
        return _localMembers.Values.Any(entry => entry.Node.Pid == pid);
    }

    public bool IsBufferedCloudMemberByPid(string pid)
    {
        return _cloudMembers.Values.Any(entry => entry.Node.Pid == pid);
    }

    public bool IsBufferedLocalMemberByLuid(string luid)
    {
        return _localMembers.Values.Any(entry => entry.Node.Luid == luid);
    }

    public bool IsBufferedContainer(string luid)
    {
        return _containers.Values.Any(entry => entry.Node.Luid == luid);
    }

    /// <summary>
    /// Local members link to their parent by ParentId against Id. Cloud members, below, link by
    /// ParentPid against Pid. Deleted children also count.
    /// </summary>
    public bool HasBufferedChildren(IReadonlyLocalMember localMember)
    {
        return _localMembers.Values.Any(entry => entry.Node.ParentId == localMember.Id);
    }

    public bool HasBufferedChildren(CloudMember cloudMember)
    {
        return _cloudMembers.Values.Any(entry => entry.Node.ParentPid == cloudMember.Pid);
    }

    private static void OutputEntry(BufferEntry<LocalMember> entry, IMemberGraph memberGraph)
    {
        // Read entries were never changed, so they produce no graph call.
        switch (entry.State)
        {
            case BufferState.Inserted:
                memberGraph.Insert(entry.Node);
                break;
            case BufferState.Updated:
                memberGraph.Update(entry.Node);
                break;
            case BufferState.Deleted:
                memberGraph.Delete(entry.Node);
                break;
            case BufferState.Read:
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(entry));
        }
    }

    private static void OutputEntry(BufferEntry<CloudMember> entry, IMemberGraph memberGraph)
    {
        switch (entry.State)
        {
            case BufferState.Inserted:
                memberGraph.Insert(entry.Node);
                break;
            case BufferState.Updated:
                memberGraph.Update(entry.Node);
                break;
            case BufferState.Deleted:
                memberGraph.Delete(entry.Node);
                break;
            case BufferState.Read:
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(entry));
        }
    }

    private static void OutputEntry(BufferEntry<CryptContainer> entry, IMemberGraph memberGraph)
    {
        switch (entry.State)
        {
            case BufferState.Inserted:
                memberGraph.Insert(entry.Node);
                break;
            case BufferState.Updated:
                // The buffer has no container Update, so a container entry is never set to Updated
                // here.
                throw new NotSupportedException();
            case BufferState.Deleted:
                memberGraph.Delete(entry.Node);
                break;
            case BufferState.Read:
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(entry));
        }
    }

    private void InputLocalMember(long id, IReadonlyMemberGraph memberGraph)
    {
        // The graph's object is stored without cloning, in state Read and with SequenceNumber 0.
        // Reads still return clones of it.
        var entry = new BufferEntry<LocalMember>
        {
            Node = memberGraph.GetLocalMemberById(id),
            State = BufferState.Read
        };
        _localMembers[id] = entry;
    }

    private void InputCloudMember(long id, IReadonlyMemberGraph memberGraph)
    {
        var entry = new BufferEntry<CloudMember>
        {
            Node = memberGraph.GetCloudMemberById(id),
            State = BufferState.Read
        };
        _cloudMembers[id] = entry;
    }

    private void InputContainer(long id, IReadonlyMemberGraph memberGraph)
    {
        var entry = new BufferEntry<CryptContainer>
        {
            Node = memberGraph.GetContainerById(id),
            State = BufferState.Read
        };
        _containers[id] = entry;
    }
}

/*
 * Keeps LocalMember records in memory by Id, with secondary indexes from Pid and Luid strings to
 * Id, from a parent Id to its child Ids, and an optional root. Insert, Update and Delete keep all
 * four indexes in step with the primary map, so changes should go through them. Single lookups
 * return the result of Clone. LocalMembers exposes the stored values directly.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Sync.Persistence.Indexes;

namespace Sync.Persistence.MemberStores;

internal class LocalMemberStore
{
    /// <summary>
    /// A child set is created when a parent gets its first child and stays after it empties; only
    /// Clear removes these sets.
    /// </summary>
    private readonly IIndex<long, ISet<long>> _childrenByParentId = new DictionaryIndex<long, ISet<long>>();
    private readonly IIndex<long, LocalMember> _localMembersById = new DictionaryIndex<long, LocalMember>();
    private readonly IIndex<string, long> _luidIndex = new DictionaryIndex<string, long>();
    private readonly IIndex<string, long> _pidIndex = new DictionaryIndex<string, long>();

    /// <summary>
    /// The flag tells an unset root apart from a root whose Id is 0, since _rootId defaults to 0.
    /// </summary>
    private bool _hasRootId;
    private long _rootId;

    public IReadOnlyCollection<LocalMember> LocalMembers => _localMembersById.Values;

    public LocalMember? Root => GetById(_rootId);

    /// <summary>
    /// True only after SetRoot and while that member is still stored; Root itself does not check
    /// the flag.
    /// </summary>
    public bool HasRoot => _hasRootId && ContainsById(_rootId);

    public long Count => _localMembersById.Count;

    public LocalMember? GetById(long id) => Clone(_localMembersById[id]);

    /// <summary>
    /// Resolves the Pid to an Id through the secondary index, then reads the primary map, so the
    /// result passes through Clone like GetById.
    /// </summary>
    public LocalMember? GetByPid(string pid)
    {
        long id = _pidIndex[pid];

        return GetById(id);
    }

    public LocalMember? GetByLuid(string luid)
    {
        long id = _luidIndex[luid];

        return GetById(id);
    }

    public bool ContainsById(long id) => _localMembersById.ContainsKey(id);

    public bool ContainsByPid(string pid) => _pidIndex.ContainsKey(pid);

    public bool ContainsByLuid(string luid) => _luidIndex.ContainsKey(luid);

    public void Insert(LocalMember localMember)
    {
        _localMembersById.Insert(localMember.Id, Clone(localMember));

        // A null or empty Pid or Luid is kept out of its index, so lookups by Pid or Luid only see
        // members with a real value.
        if (!string.IsNullOrEmpty(localMember.Pid))
        {
            InsertPidIndex(localMember!);
        }

        if (!string.IsNullOrEmpty(localMember.Luid))
        {
            InsertLuidIndex(localMember);
        }

        AddToParentChildrenIndex(localMember);
    }

    public void Update(LocalMember newLocalMember)
    {
        // The old state is read before UpdateValue overwrites it, because the index updates below
        // compare old and new Pid, Luid and ParentId.
        LocalMember localMember = GetById(newLocalMember.Id)!;

        _localMembersById.UpdateValue(localMember.Id, Clone(newLocalMember));

        UpdatePidIndex(localMember, newLocalMember);
        UpdateLuidIndex(localMember, newLocalMember);

        // Arguments are passed new-then-old to match the overload's parameter order; any change
        // of parent, including gaining or losing one, is re-indexed.
        UpdateParentChildAssociation(newLocalMember, localMember);
    }

    /// <summary>
    /// Equal ParentIds, including both null, change nothing. Gaining a parent adds to that parent's
    /// set, and losing one removes from the old set. A move, for example member 12 from parent 5 to
    /// 7, takes 12 out of set 5 and adds it to set 7.
    /// </summary>
    private void UpdateParentChildAssociation(LocalMember newLocalMember, LocalMember oldLocalMember)
    {
        if (oldLocalMember.ParentId == newLocalMember.ParentId)
        {
            return;
        }

        if (oldLocalMember.ParentId == null)
        {
            AddToParentChildrenIndex(newLocalMember);
            return;
        }

        if (newLocalMember.ParentId == null)
        {
            _childrenByParentId[oldLocalMember.ParentId.Value].Remove(oldLocalMember.Id);
            return;
        }

        UpdateParentChildAssociation(oldLocalMember.ParentId.Value, newLocalMember.ParentId.Value, oldLocalMember.Id);
    }

    /// <summary>
    /// Pid and Luid entries are removed only when present. The parent's child set is touched only
    /// when the member has a parent that has a set.
    /// </summary>
    public void Delete(IReadonlyLocalMember localMember)
    {
        _localMembersById.Delete(localMember.Id);

        if (ContainsByPid(localMember.Pid))
        {
            _pidIndex.Delete(localMember.Pid);
        }

        if (ContainsByLuid(localMember.Luid))
        {
            _luidIndex.Delete(localMember.Luid);
        }

        if (localMember.ParentId == null)
        {
            return;
        }

        if (!_childrenByParentId.ContainsKey(localMember.ParentId.Value))
        {
            return;
        }

        _childrenByParentId[localMember.ParentId.Value].Remove(localMember.Id);
    }

    public IReadOnlyList<LocalMember> GetChildrenByParentId(long parentId)
    {
        // A parent with no set yields a new empty list instead of reading a missing key.
        return !_childrenByParentId.ContainsKey(parentId) ? Enumerable.Empty<LocalMember>().ToList() : _childrenByParentId[parentId].Select(GetById).ToList();
    }

    /// <summary>
    /// Checks Any() because a parent's set can remain in the index after its last child leaves.
    /// </summary>
    public bool HasChildren(IReadonlyLocalMember localMember) => _childrenByParentId.ContainsKey(localMember.Id) ? _childrenByParentId[localMember.Id].Any() : false;

    public void SetRoot(LocalMember localMember)
    {
        _rootId = localMember.Id;
        _hasRootId = true;
    }

    /// <summary>
    /// Also resets the root flag, so HasRoot stays false until SetRoot is called again.
    /// </summary>
    public void Clear()
    {
        _localMembersById.Clear();
        _childrenByParentId.Clear();
        _pidIndex.Clear();
        _luidIndex.Clear();

        _rootId = default;
        _hasRootId = false;
    }

    private static LocalMember? Clone(IReadonlyBaseMember localMember) => (LocalMember?)localMember.Clone();

    #region private Index methods

    private void UpdateLuidIndex(IReadonlyLocalMember oldMember, LocalMember newMember)
    {
        if (!string.IsNullOrEmpty(newMember.Luid))
        {
            if (ContainsByLuid(oldMember.Luid!))
            {
                UpdateLuidIndex(oldMember.Luid!, newMember.Luid);
            }
            else
            {
                InsertLuidIndex(newMember);
            }

            return;
        }

        if (ContainsByLuid(oldMember.Luid!))
        {
            _luidIndex.Delete(oldMember.Luid!);
        }
    }

    /// <summary>
    /// With a non-empty new Pid, an indexed old Pid is rekeyed so it keeps its Id, for example A to
    /// B; otherwise the new Pid is inserted. With an empty new Pid, the old entry is dropped. The
    /// Luid version above follows the same pattern.
    /// </summary>
    private void UpdatePidIndex(LocalMember oldMember, LocalMember newMember)
    {
        if (!string.IsNullOrEmpty(newMember.Pid))
        {
            if (ContainsByPid(oldMember.Pid))
            {
                UpdatePidIndex(oldMember.Pid, newMember.Pid);
            }
            else
            {
                InsertPidIndex(newMember);
            }

            return;
        }

        if (ContainsByPid(oldMember.Pid))
        {
            _pidIndex.Delete(oldMember.Pid);
        }
    }

    private void AddToParentChildrenIndex(LocalMember localMember)
    {
        if (localMember.ParentId == null)
        {
            return;
        }

        long parent = localMember.ParentId.Value;

        if (!_childrenByParentId.ContainsKey(parent))
        {
            _childrenByParentId.Insert(parent, new HashSet<long>());
        }

        _childrenByParentId[parent].Add(localMember.Id);
    }

    private void InsertPidIndex(LocalMember localMember)
    {
        _pidIndex.Insert(localMember.Pid!, localMember.Id);
    }

    private void InsertLuidIndex(LocalMember localMember)
    {
        _luidIndex.Insert(localMember.Luid!, localMember.Id);
    }

    private void UpdateLuidIndex(string oldLuid, string newLuid)
    {
        if (oldLuid == newLuid)
        {
            return;
        }

        _luidIndex.UpdateKey(oldLuid, newLuid);
    }

    /// <summary>
    /// Equal keys return early, so UpdateKey is only called when the key actually changes.
    /// </summary>
    private void UpdatePidIndex(string oldPid, string newPid)
    {
        if (oldPid == newPid)
        {
            return;
        }

        _pidIndex.UpdateKey(oldPid, newPid);
    }

    private void UpdateParentChildAssociation(long oldParentId, long newParentId, long id)
    {
        _childrenByParentId[oldParentId].Remove(id);

        if (!_childrenByParentId.ContainsKey(newParentId))
        {
            _childrenByParentId.Insert(newParentId, new HashSet<long>());
        }

        _childrenByParentId[newParentId].Add(id);
    }

    #endregion
}

/*
 * Keeps cloud members in memory by id, along with two lookup indexes that are kept in step: one
 * from persistent id to member id, and one from parent persistent id to the ids of its children.
 * Members are cloned on the way in and on the way out, so callers can change what they pass or
 * receive without touching stored state. Insert, Update and Delete each adjust all three
 * structures. The root is held as a bare id plus a flag, both set by SetRoot.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Sync.Persistence.Indexes;

namespace Sync.Persistence.MemberStores;

internal class CloudMemberStore
{
    /// <summary>
    /// Maps a parent Pid to the ids of its children. A set is created when the first child arrives
    /// and is kept even after it becomes empty.
    /// </summary>
    private readonly IIndex<string, ISet<long>> _childrenByParentPid = new DictionaryIndex<string, ISet<long>>();
    private readonly IIndex<long, CloudMember> _cloudMembersById = new DictionaryIndex<long, CloudMember>();
    /// <summary>
    /// Maps Pid to member id. Members with a null or empty Pid get no entry here.
    /// </summary>
    private readonly IIndex<string, long> _pidIndex = new DictionaryIndex<string, long>();

    public IReadOnlyCollection<CloudMember> CloudMembers => _cloudMembersById.Values;

    public CloudMember Root => GetById(_rootId);
    
    /// <summary>
    /// True only after SetRoot has been called and while that member is still stored, because
    /// Delete does not reset the flag.
    /// </summary>
    public bool HasRoot => _hasRootId && ContainsById(_rootId);
    
    private long _rootId;
    private bool _hasRootId;

    public long Count => _cloudMembersById.Count;

    public CloudMember GetById(long id)
    {
        return Clone(_cloudMembersById[id]);
    }

    public CloudMember GetByPid(string pid)
    {
        var id = _pidIndex[pid];
        return GetById(id);
    }

    public bool ContainsById(long id)
    {
        return _cloudMembersById.ContainsKey(id);
    }

    public bool ContainsByPid(string pid)
    {
        return _pidIndex.ContainsKey(pid);
    }

    /// <summary>
    /// Stores a clone, so later changes to the argument do not reach the store.
    /// </summary>
    public void Insert(CloudMember cloudMember)
    {
        _cloudMembersById.Insert(cloudMember.Id, Clone(cloudMember));
        
        if (!string.IsNullOrEmpty(cloudMember.Pid))
        {
            InsertPidIndex(cloudMember);
        }

        // A member with a null ParentPid is not added to any child set.
        AddToParentChildrenIndex(cloudMember);
    }
    
    /// <summary>
    /// Finds the stored member by the new member's Id and replaces it with a clone. It then moves
    /// the member's Pid and parent entries from the old values to the new ones.
    /// </summary>
    public void Update(CloudMember newCloudMember)
    {
        var oldCloudMember = GetById(newCloudMember.Id);
        _cloudMembersById.UpdateValue(oldCloudMember.Id, Clone(newCloudMember));
        
        UpdatePidIndex(oldCloudMember, newCloudMember);
        
        UpdateParentChildAssociation(oldCloudMember, newCloudMember);
    }

    private void UpdateParentChildAssociation(CloudMember oldCloudMember, CloudMember newCloudMember)
    {
        // A move to or from a null parent adds or removes the member's entry in the children index.
        if (oldCloudMember.ParentPid == newCloudMember.ParentPid)
        {
            return;
        }

        if (oldCloudMember.ParentPid == null)
        {
            AddToParentChildrenIndex(newCloudMember);
            return;
        }

        if (newCloudMember.ParentPid == null)
        {
            if (_childrenByParentPid.ContainsKey(oldCloudMember.ParentPid))
            {
                _childrenByParentPid[oldCloudMember.ParentPid].Remove(oldCloudMember.Id);
            }

            return;
        }
        
        UpdateParentChildAssociation(oldCloudMember.ParentPid, newCloudMember.ParentPid, oldCloudMember.Id);
    }

    /// <summary>
    /// Removes the member from all three structures. The Pid and parent entries are touched only
    /// when they are present.
    /// </summary>
    public void Delete(IReadonlyCloudMember cloudMember)
    {
        _cloudMembersById.Delete(cloudMember.Id);
        
        if (ContainsByPid(cloudMember.Pid))
        {
            _pidIndex.Delete(cloudMember.Pid);
        }

        if (_childrenByParentPid.ContainsKey(cloudMember.ParentPid))
        {
            _childrenByParentPid[cloudMember.ParentPid].Remove(cloudMember.Id);
        }
    }

    /// <summary>
    /// Returns clones of the children in set order, or an empty list when the parent Pid has no
    /// set.
    /// </summary>
    public IReadOnlyList<CloudMember> GetChildrenByParentId(string parentPid)
    {
        if (!_childrenByParentPid.ContainsKey(parentPid))
        {
            return Enumerable.Empty<CloudMember>().ToList();
        }

        return _childrenByParentPid[parentPid].Select(GetById).ToList();
    }

    /// <summary>
    /// Checks Any as well as the key, because a parent whose children were all moved or deleted
    /// keeps an empty set.
    /// </summary>
    public bool HasChildren(CloudMember cloudMember)
    {
        return _childrenByParentPid.ContainsKey(cloudMember.Pid) && _childrenByParentPid[cloudMember.Pid].Any();
    }

    /// <summary>
    /// Records only the id. The member need not be stored yet; HasRoot checks for that.
    /// </summary>
    public void SetRoot(CloudMember cloudMember)
    {
        _rootId = cloudMember.Id;
        _hasRootId = true;
    }

    public void Clear()
    {
        _cloudMembersById.Clear();
        _childrenByParentPid.Clear();
        _pidIndex.Clear();
        _rootId = 0;
        _hasRootId = false;
    }

    private static CloudMember Clone(CloudMember cloudMember)
    {
        return (CloudMember)cloudMember.Clone();
    }
    
    /// <summary>
    /// A non-empty new Pid renames the old key if it exists and otherwise adds a fresh entry. An
    /// empty new Pid removes the old entry, so the member can no longer be found by Pid.
    /// </summary>
    private void UpdatePidIndex(CloudMember oldMember, CloudMember newMember)
    {
        if (!string.IsNullOrEmpty(newMember.Pid))
        {
            if (ContainsByPid(oldMember.Pid))
            {
                UpdatePidIndex(oldMember.Pid, newMember.Pid);
                return;
            }

            InsertPidIndex(newMember);
            return;
        }

        if (ContainsByPid(oldMember.Pid))
        {
            _pidIndex.Delete(oldMember.Pid);
        }
    }
    
    private void InsertPidIndex(CloudMember localMember)
    {
        _pidIndex.Insert(localMember.Pid, localMember.Id);
    }

    private void AddToParentChildrenIndex(CloudMember cloudMember)
    {
        if (cloudMember.ParentPid == null)
        {
            return;
        }
        
        if (!_childrenByParentPid.ContainsKey(cloudMember.ParentPid))
        {
            _childrenByParentPid.Insert(cloudMember.ParentPid, new HashSet<long>());
        }

        _childrenByParentPid[cloudMember.ParentPid].Add(cloudMember.Id);
    }
    
    private void UpdatePidIndex(string oldPid, string newPid)
    {
        if (oldPid == newPid)
        {
            return;
        }

        _pidIndex.UpdateKey(oldPid, newPid);
    }

    /// <summary>
    /// Example: member 7 moving from parent "A" to "B" is removed from the set of "A". A set for
    /// "B" is created if missing, and 7 is added to it.
    /// </summary>
    private void UpdateParentChildAssociation(string oldParentPid, string newParentPid, long id)
    {
        _childrenByParentPid[oldParentPid].Remove(id);

        if (!_childrenByParentPid.ContainsKey(newParentPid))
        {
            _childrenByParentPid.Insert(newParentPid, new HashSet<long>());
        }
        
        _childrenByParentPid[newParentPid].Add(id);
    }
}

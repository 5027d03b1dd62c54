/*
 * Reads, inserts, updates and deletes rows of the CloudMember table through the single injected
 * database connection. Most methods send SQL text with ? placeholders, and they pass the arguments
 * in the same order as those placeholders. Insert, Update and UpdateAll pass whole CloudMember
 * objects to the connection instead of SQL. The connection is the only state, and it is shared by
 * every method.
 */
using Common.DB.Models;
using SQLite.DatabaseAdapter;

namespace Sync.Persistence;

public class CloudMemberRepository : ICloudMemberRepository
{
    private readonly IDatabaseConnection _databaseConnection;

    public CloudMemberRepository(IDatabaseConnection databaseConnection)
    {
        _databaseConnection = databaseConnection;
    }

    /// <summary>
    /// Removes every descendant of parentPid, but not the parent row itself. The recursive common
    /// table expression starts with rows whose ParentPid is parentPid and keeps adding rows whose
    /// ParentPid is a Pid it already found. A non-empty keyPid or overflowPid is spared, but only
    /// that one row, so its own descendants still match. Each one adds a placeholder before the
    /// parent placeholder, so args must keep this order. Example: keyPid "k" and an empty
    /// overflowPid give args ["k", parentPid].
    /// </summary>
    public void DeleteChildrenRecursively(string parentPid, string keyPid, string overflowPid)
    {
        var args = new List<object>();
        var keyPidCondition = string.IsNullOrEmpty(keyPid) ? string.Empty : "Pid!=? AND";
        if (!string.IsNullOrEmpty(keyPid)) args.Add(keyPid);
        var overflowPidCondition = string.IsNullOrEmpty(overflowPid) ? string.Empty : "Pid!=? AND";
        if (!string.IsNullOrEmpty(overflowPid)) args.Add(overflowPid);
        args.Add(parentPid);
        var query =
            $"DELETE FROM CloudMember WHERE {keyPidCondition} {overflowPidCondition} Pid IN (" +
            "WITH RECURSIVE Children(pid, parentPid) " +
            "AS (SELECT Pid, ParentPid FROM CloudMember WHERE ParentPid = ? " +
            "UNION ALL SELECT c.Pid, c.ParentPid FROM CloudMember c, Children WHERE c.ParentPid=Children.Pid) SELECT Pid FROM Children)";
        _databaseConnection.Query<CloudMember>(query, args.ToArray());
    }

    public void DeleteByPid(string pid)
    {
        var query = "delete from CloudMember where Pid = ?";
        _databaseConnection.Execute(query, new object[] { pid });
    }

    public void DeleteByPids(string[] pids)
    {
        // Makes one placeholder per pid, so three pids give "in (?,?,?)", and the pids become the
        // matching arguments.
        var pidsArgValues = string.Join(",", pids.Select(p => "?"));
        var query = "delete from CloudMember where Pid in (" + pidsArgValues + ")";
        _databaseConnection.Execute(query, pids.Cast<object>().ToArray());
    }

    public List<CloudMember> GetAllOrderedByParentPid()
    {
        return _databaseConnection.Query<CloudMember>("select * from CloudMember order by ParentPid", Array.Empty<object>())
            .ToList();
    }

    public void DeleteByIds(List<long> cloudMemberIds)
    {
        // The ids are written straight into the SQL text, so [4, 7] gives "Id in (4,7)" and no
        // arguments are passed.
        var cloudMemberIdsAsString = string.Join(",", cloudMemberIds);
        var query = "delete from CloudMember where Id in (" + cloudMemberIdsAsString + ")";
        _databaseConnection.Execute(query, Array.Empty<object>());
    }

    public void DeleteById(long cloudMemberId)
    {
        var query = $"delete from CloudMember where Id = {cloudMemberId}";
        _databaseConnection.Execute(query, Array.Empty<object>());
    }

    public void Insert(CloudMember cloudMember)
    {
        _databaseConnection.Insert(cloudMember);
    }

    public void Update(CloudMember cloudMember)
    {
        _databaseConnection.Update(cloudMember);
    }

    public void UpdateAll(List<CloudMember> models)
    {
        _databaseConnection.UpdateAll(models);
    }

    public void DeleteAllWithDeletionPendingTrue()
    {
        // The DeletionPending column is the whole condition, so every row where it is true is
        // removed.
        var query = "delete from CloudMember where DeletionPending";
        _databaseConnection.Execute(query, Array.Empty<object>());
    }
}

/*
 * Groups sync.db operations on the LocalMember, CloudMember and Subscription tables behind one
 * context. Only RunInTransaction takes the sync lock; every other method uses the connection
 * without locking. Those methods are therefore serialised with the repositories only when they are
 * called from the action passed to RunInTransaction. Pid-based inserts, deletes and chash
 * invalidation are handed to a PidDbActionService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Adapter;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Common.Logging;
using Core.Utils;

namespace Core.DB;

public class SyncDbContext(ILogger logger, ISyncDbLockerService syncDbLockerService, ISyncDbConnectionManager syncDbConnectionManager, IFile file)
    : ISyncDbContext
{
    private readonly ILogger _logger = logger;
    private readonly IFile _file = file;
    private readonly ISyncDbLockerService _syncDbLockerService = syncDbLockerService;
    private readonly IDbConnectionManager _dbConnectionManager = syncDbConnectionManager;
    private readonly PidDbActionService _pidDbActionService = new();

    public void InitializeDatabase()
    {
        try
        {
            SQLite.DatabaseAdapter.IDatabaseConnection connection = _dbConnectionManager.Connection();
            connection.CreateTable<LocalMember>();
            connection.CreateTable<CloudMember>();
            // The three tables are created in sequence; if any one fails, the whole sync.db file
            // is deleted so a later start recreates all of them.
            connection.CreateTable<Subscription>();
        }
        catch (Exception e)
        {
            _logger.Error("Failed to create database sync.db.", e);
            if (System.IO.File.Exists(_dbConnectionManager.GetFullDbPath()))
            {
                _file.Delete(_dbConnectionManager.GetFullDbPath());
            }
        }
    }

    /// <summary>
    /// The lock is held for the whole transaction, so repositories sharing this lock service wait
    /// until the action has finished.
    /// </summary>
    public void RunInTransaction(Action action)
    {
        lock (_syncDbLockerService.Locker)
            _dbConnectionManager.Connection().RunInTransaction(action);
    }

    public long InsertIfNotExists<T>(T model) where T : BasePidModel, new()
    {
        // No lock is taken here; the return value is passed through from PidDbActionService.
        return _pidDbActionService.InsertIfNotExists(_dbConnectionManager.Connection(), model);
    }

    public long InsertAllIfNotExists<T>(IEnumerable<T> models) where T : BasePidModel, new()
    {
        return _pidDbActionService.InsertAllIfNotExists(_dbConnectionManager.Connection(), models);
    }

    private void DeleteFromLocalMemberById(long id)
    {
        string tableName = nameof(LocalMember);

        // Issues one DELETE statement per id; the result of Query is discarded.
        _dbConnectionManager.Connection().Query<LocalMember>($"DELETE FROM {tableName} WHERE Id = '{id}'");
    }

    public void DeleteFromLocalMemberByIds(List<long> ids)
    {
        // Runs one statement per id in list order, and an empty list runs none.
        ids.ForEach(DeleteFromLocalMemberById);
    }

    public void DeleteFromCloudMemberByPids(List<string> pids)
    {
        _pidDbActionService.DeleteByPids<CloudMember>(_dbConnectionManager.Connection(), pids);
    }

    public void InvalidateChashesRecursivelyInLocalMember(List<LocalMember> members)
    {
        _pidDbActionService.InvalidateChashesRecursivelyInLocalMember(_dbConnectionManager.Connection(), members);
    }

    public void Insert(BasePidModel member)
    {
        _dbConnectionManager.Connection().Insert(member);
    }

    public void Update(BasePidModel member)
    {
        _dbConnectionManager.Connection().Update(member);
    }

    public void Delete(BasePidModel member)
    {
        _dbConnectionManager.Connection().Delete(member);
    }

    public List<LocalMember> GetAllCryptLocalMember()
    {
        return _dbConnectionManager.Connection().Table<LocalMember>().Where(lm => lm.IsCrypt).ToList();
    }

    public void ResetSubscriptions()
    {
        //Clear all existing subscriptions
        string sql = "DELETE FROM Subscription";
        _dbConnectionManager.Connection().Execute(sql);

        //Reset auto increment
        string sqlReset = "UPDATE sqlite_sequence SET seq=0 WHERE name='Subscription'";
        // Setting seq to 0 makes the next AUTOINCREMENT Subscription row start again at Id 1.
        _dbConnectionManager.Connection().Execute(sqlReset);
    }

    public List<CloudMember> GetByParentPid(string parentPid)
    {
        return _dbConnectionManager.Connection()
            .Table<CloudMember>()
            .Where(x => x.ParentPid == parentPid)
            .ToList();
    }

    /// <summary>
    /// Same recursive descendant delete as LocalSnapshotRepository.DeleteChildrenRecursively, but
    /// without locking or error handling. Example: parentId 3 with keyId 7 gives WHERE Id!=7 AND
    /// Id IN (...).
    /// </summary>
    public void DeleteLocalMemberChildrenRecursively(long parentId, long? keyId = null, long? overflowId = null)
    {
        var keyClause = keyId.HasValue ? $"Id!={keyId} AND" : string.Empty;
        var overflowClause = overflowId.HasValue ? $"Id!={overflowId} AND" : string.Empty;

        var sql = $"DELETE FROM LocalMember WHERE {keyClause} {overflowClause} Id IN (WITH RECURSIVE Children(id, parentId) AS (" +
                  $"SELECT Id, ParentId FROM LocalMember WHERE ParentId = {parentId} UNION ALL " +
                  "SELECT l.Id, l.ParentId FROM LocalMember l, Children WHERE l.ParentId=Children.Id) SELECT Id FROM Children)";

        _dbConnectionManager.Connection().Query<LocalMember>(sql);
    }

    /// <summary>
    /// CloudMember version of the recursive delete that binds pids as parameters. Placeholders
    /// appear in the order key clause, overflow clause, then the CTE's ParentPid, matching the
    /// array built below.
    /// </summary>
    public void DeleteCloudMemberChildrenRecursively(string parentPid, string keyPid = null, string overflowPid = null)
    {
        var keyClause = string.IsNullOrEmpty(keyPid) ? string.Empty : "Pid!=? AND";
        var overflowClause = string.IsNullOrEmpty(overflowPid) ? string.Empty : "Pid!=? AND";
        // Only non-empty pids are kept so the values line up with the placeholders actually
        // emitted. Example: keyPid "k", no overflowPid and parentPid "p" gives ["k", "p"]. A null
        // parentPid becomes an empty string, which matches an empty ParentPid but never NULL.
        object[] parameters = new[] { keyPid, overflowPid }
            .Where(pid => !string.IsNullOrEmpty(pid))
            .Append(parentPid ?? string.Empty)
            .ToArray<object>();

        var sql = $"DELETE FROM CloudMember WHERE {keyClause} {overflowClause} Pid IN (" +
                  "WITH RECURSIVE Children(pid, parentPid) AS (" +
                  "SELECT Pid, ParentPid FROM CloudMember WHERE ParentPid = ? UNION ALL " +
                  "SELECT c.Pid, c.ParentPid FROM CloudMember c, Children WHERE c.ParentPid=Children.Pid) SELECT Pid FROM Children)";

        _dbConnectionManager.Connection().Query<CloudMember>(sql, parameters);
    }

    public void CreateUncheckedToCheckedSubscriptionFor(LocalMember localMember)
    {
        SQLite.DatabaseAdapter.IDatabaseConnection conn = _dbConnectionManager.Connection();

        // Records a pending change from Unchecked to Checked for the member, copying its Id and
        // Pid so the row can be joined from either side.
        Subscription subscription = new()
        {
            SubType = SubscriptionType.Unchecked,
            NewSubType = SubscriptionType.Checked,
            LocalMemberId = localMember.Id,
            Pid = localMember.Pid,
        };

        conn.Insert(subscription);
    }

    public List<LocalMember> GetRootCandidates()
    {
        // Candidates are all members with no parent; nothing else filters them.
        return _dbConnectionManager.Connection()
            .Table<LocalMember>().Where(lm =>
                lm.ParentId == null)
            .ToList();
    }

    public List<LocalMember> GetByParentId(long parentId)
    {
        return _dbConnectionManager.Connection()
            .Table<LocalMember>()
            .Where(x => x.ParentId == parentId)
            .ToList();
    }

    public LocalMember GetByParentAndName(long parentId, string name)
    {
        // SingleOrDefault throws when two children of the parent share a name, and here nothing
        // catches it.
        return _dbConnectionManager.Connection().Table<LocalMember>()
            .SingleOrDefault(lm => lm.ParentId == parentId && lm.Name == name);
    }
}

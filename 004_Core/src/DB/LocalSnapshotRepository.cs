/*
 * Reads and deletes LocalMember rows in the shared sync database, locking on the sync lock
 * service's object, which the inherited pid lookups also use. Queries cover lookup by Luid, id,
 * parent and name, a recursive walk of a folder's descendants, and the list of unsynced members
 * still to be added. Others cover crypt entries and counts of crypt containers. Error handling
 * differs per method: some log and return null or an empty list, some log and rethrow, and some do
 * not catch at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Core.Utils;

namespace Core.DB;

public sealed class LocalSnapshotRepository : PidRepository<LocalMember>, ILocalSnapshotRepository
{
    private readonly ISyncDbLockerService _syncDbLockerService;

    private readonly IFile _file;

    /// <summary>
    /// Quoted SQL literal placed after LIKE in both container counts; the % in it is the LIKE
    /// wildcard.
    /// </summary>
    private readonly string _containerNamePattern = "\"D_HDTLRN_%.c\"";

    public LocalSnapshotRepository(ILogger logger, ISyncDbLockerService syncDbLockerService, ISyncDbConnectionManager syncDbConnectionManager, IFile file) : base(logger,
        syncDbConnectionManager)
    {
        _syncDbLockerService = syncDbLockerService;
        _file = file;
    }

    protected override object Locker => _syncDbLockerService.Locker;

    [Obsolete("Tables for LocalMember, CloudMember and Subscription are initialized together in SyncDbContext.InitializeDatabase.")]
    public void InitializeDatabase()
    {
        try
        {
            DbConnectionManager.Connection().CreateTable<LocalMember>();
        }
        catch (Exception e)
        {
            // If the table cannot be created, the whole sync.db file is removed, not only this
            // table.
            Log.Error("Failed to create database (local)sync.db.", e);
            if (System.IO.File.Exists(DbConnectionManager.GetFullDbPath()))
            {
                _file.Delete(DbConnectionManager.GetFullDbPath());
            }
        }
    }

    public string GetFullDbPath()
    {
        return DbConnectionManager.GetFullDbPath();
    }

    public LocalMember GetByLuid(string luid)
    {
        try
        {
            lock (Locker)
            {
                // A null luid is sent as an empty string, so it matches only rows whose Luid is
                // empty. It never matches rows with a NULL Luid, because SQL '=' never matches
                // NULL.
                return DbConnectionManager.Connection().Query<LocalMember>("SELECT * FROM LocalMember WHERE LocalMember.Luid = ?;", luid ?? string.Empty).FirstOrDefault();
            }
        }
        catch (Exception e)
        {
            Log.Error("Failed to find local member by luid " + luid, e);
            return null;
        }
    }

    public LocalMember GetByParentAndName(long? parentId, string name)
    {
        try
        {
            lock (Locker)
            {
                // SingleOrDefault throws when two children of the same parent share a name; that
                // exception is logged and rethrown by the catch below.
                return DbConnectionManager.Connection().Table<LocalMember>()
                    .SingleOrDefault(x => x.ParentId == parentId && x.Name == name);
            }
        }
        catch (Exception e)
        {
            Log.Error($"Failed to find local member by name {name} and parent id {parentId} ,", e);
            throw;
        }
    }

    public LocalMember GetById(long? id)
    {
        try
        {
            lock (Locker)
            {
                var sql = $"SELECT *  FROM LocalMember WHERE id = {id}";
                // FirstOrDefault yields null when no row has this id, while query errors are
                // logged and rethrown.
                return DbConnectionManager.Connection().Query<LocalMember>(sql).FirstOrDefault();
            }
        }
        catch (Exception e)
        {
            Log.Error($"Failed to find local member by id {id},", e);
            throw;
        }
    }

    /// <summary>
    /// Collects every descendant of the member depth first: at each level files come first, then
    /// for each folder its descendants followed by the folder itself. Example: a root holding file
    /// f and folder d, where d holds file g, gives [f, g, d]. The member itself is not included.
    /// </summary>
    public List<LocalMember> GetContainingChildrenRecursively(LocalMember localMember)
    {
        return GetContainingChildrenRecursivelyInternal(localMember, []);
    }

    /// <summary>
    /// One list instance is passed down and returned at each level, so all recursion levels append
    /// to the same list.
    /// </summary>
    private List<LocalMember> GetContainingChildrenRecursivelyInternal(LocalMember parent, List<LocalMember> result)
    {
        // GetByParentId logs errors and returns an empty list, so a failed lookup quietly stops
        // the descent below that folder.
        List<LocalMember> children = GetByParentId(parent.Id).ToList();

        result.AddRange(children.Where(child => child.IsFile));
        foreach (LocalMember child in children.Where(child => child.IsFolder))
        {
            result = GetContainingChildrenRecursivelyInternal(child, result);
            result.Add(child);
        }

        return result;
    }

    public List<LocalMember> GetByParentId(long? parentId)
    {
        try
        {
            lock (Locker)
            {
                return DbConnectionManager.Connection()
                    .Table<LocalMember>().Where(x => x.ParentId == parentId)
                    .ToList();
            }
        }
        catch (Exception e)
        {
            Log.Error($"Failed to find all local members by parent id: {parentId},", e);
        }

        return [];
    }

    public List<LocalMember> GetListOfFailedLocalMembers()
    {
        try
        {
            lock (Locker)
            {
                var c = DbConnectionManager.Connection();

                // Because Subscription is LEFT JOINed, a member with several Subscription rows can
                // appear once per matching row.
                string sql =
                    // Select all members with a null Luid (that are not yet synced)
                    $"SELECT LocalMember.* FROM LocalMember " +
                    // Merge also the parent's information to check if it is type 'Checked'
                    $"LEFT JOIN LocalMember AS parent ON LocalMember.ParentId = parent.Id " +
                    // Merge subscription information to check if the new subscription type is not 'unchecked'
                    $"LEFT JOIN Subscription ON LocalMember.Id = Subscription.LocalMemberId " +
                    // Make query conditional: Is unsynced member add or delete in a 'Checked' folder or is unsynced member add or delete in a partially checked folder that was selected to be added to the sbox
                    $"WHERE ((LocalMember.Luid IS NULL) AND (parent.SubscriptionType = {(int)SubscriptionType.Checked})) " +
                    $"OR (((LocalMember.Luid IS NULL) AND (parent.SubscriptionType = {(int)SubscriptionType.Mixed})) " +
                    $"AND ((Subscription.NewSubType IS NOT NULL) AND (Subscription.NewSubType != {(int)SubscriptionType.Unchecked})))";

                // Crypt key files, overflow files and entries named .appdata are filtered out in
                // memory after the query. Name must be non-null here, otherwise Equals throws and
                // the error is logged and rethrown.
                return c.Query<LocalMember>(sql)
                    .Where(lm => !lm.IsAnyCryptKey() && !lm.IsAnyOverflowFile())
                    .Where(lm => !lm.Name.Equals(".appdata", StringComparison.OrdinalIgnoreCase)) // ignore .appdata content
                    .ToList();
            }
        }
        catch (System.IO.FileNotFoundException e)
        {
            Log.Error("Database file {0} not found for {1}'s", DbName, ClassName, e);
            throw;
        }
        catch (Exception e)
        {
            Log.Error("Failed to GetListOfFailedLocalMembers for {0}", ClassName, e);
            throw;
        }
    }

    public IReadOnlyCollection<LocalMember> GetSynced()
    {
        lock (Locker)
        {
            // Rows without a parent are excluded, so a root row never counts as synced even when
            // it has a Luid.
            List<LocalMember> synced = DbConnectionManager.Connection()
                .Table<LocalMember>().Where(lm => lm.Luid != null && lm.ParentId != null).ToList();
            return synced;
        }
    }

    public IReadOnlyCollection<IReadonlyLocalMember> GetAllCryptEntries()
    {
        lock (Locker)
        {
            IReadOnlyCollection<IReadonlyLocalMember> cryptEntries =
                DbConnectionManager.Connection().Query<LocalMember>($"SELECT * FROM LocalMember WHERE IsCrypt");
            return cryptEntries;
        }
    }

    public IReadOnlyCollection<IReadonlyLocalMember> GetCryptContainers()
    {
        lock (Locker)
        {
            // GetAllCryptEntries takes the same lock again; a C# lock is re-entrant on the owning
            // thread, so this nested call does not block.
            var containers = GetAllCryptEntries().Where(lm => lm.IsContainer()).ToList();
            return containers;
        }
    }

    /// <summary>
    /// Deletes every descendant of parentId, but not the parent itself, found by a recursive CTE
    /// that follows ParentId links. The rows with keyId and overflowId are spared, but their own
    /// descendants are still deleted.
    /// </summary>
    public void DeleteChildrenRecursively(long parentId, long? keyId = null, long? overflowId = null)
    {
        try
        {
            lock (Locker)
            {
                var c = DbConnectionManager.Connection();
                // Each clause ends in AND so it chains onto the Id IN condition. Example: parentId
                // 5 with keyId 9 gives WHERE Id!=9 AND  Id IN (...), and with neither id the WHERE
                // starts directly at Id IN.
                var keyClause = keyId.HasValue ? $"Id!={keyId} AND" : string.Empty;
                var overflowClause = overflowId.HasValue ? $"Id!={overflowId} AND" : string.Empty;

                var sql = $"DELETE FROM LocalMember WHERE {keyClause} {overflowClause} Id IN (WITH RECURSIVE Children(id, parentId) AS (" +
                          $"SELECT Id, ParentId FROM LocalMember WHERE ParentId = {parentId} UNION ALL " +
                          "SELECT l.Id, l.ParentId FROM LocalMember l, Children WHERE l.ParentId=Children.Id) SELECT Id FROM Children)";
                // The DELETE is run through Query and its empty result is discarded.
                c.Query<LocalMember>(sql);
            }
        }
        catch (System.IO.FileNotFoundException e)
        {
            Log.Error("Database file {0} not found for {1}'s", DbName, ClassName, e);
            throw;
        }
        catch (Exception e)
        {
            Log.Error("Failed to DeleteChildrenRecursively for parentId {0} for {1}", parentId, ClassName, e);
            throw;
        }
    }

    /// <summary>
    /// Counts crypt folders whose EncryptedName matches the container pattern and is exactly
    /// HDCRYPT_RAND_TL_DIR_NAME_SIZE - 1 characters long.
    /// </summary>
    public int GetContainerCount()
    {
        lock (Locker)
        {
            var c = DbConnectionManager.Connection();
            var sql = "SELECT COUNT(Id) FROM LocalMember WHERE IsCrypt = 1 AND IsFolder AND EncryptedName LIKE " + _containerNamePattern + " " +
                      "AND LENGTH(EncryptedName) = " + (global::Crypt.Constants.HDCRYPT_RAND_TL_DIR_NAME_SIZE - 1);
            return c.ExecuteScalar<int>(sql);
        }
    }
    /// <summary>
    /// Same count as GetContainerCount, limited to rows that have a Luid, that is, rows already
    /// synced.
    /// </summary>
    public int GetSyncedContainerCount()
    {
        lock (Locker)
        {
            var c = DbConnectionManager.Connection();
            var sql = "SELECT COUNT(Id) FROM LocalMember WHERE IsCrypt = 1 AND IsFolder AND Luid NOT NULL AND EncryptedName LIKE " + _containerNamePattern +
                      "AND LENGTH(EncryptedName) = " + (global::Crypt.Constants.HDCRYPT_RAND_TL_DIR_NAME_SIZE - 1);
            return c.ExecuteScalar<int>(sql);
        }
    }
}

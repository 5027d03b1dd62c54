/*
 * Adds Pid-based lookup and bulk insert to the generic Repository for any BasePidModel type,
 * handing the SQL work to a PidDbActionService. Every operation that touches the connection locks
 * on the Locker the concrete subclass supplies. Both snapshot repositories in this set supply the
 * sync lock service's object, so their pid operations serialise with each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Logging;

namespace Core.DB;

public abstract class PidRepository<T>(ILogger logger, IDbConnectionManager dbConnectionManager)
    : Repository<T>(logger, dbConnectionManager), IPidRepository<T> where T : BasePidModel, new()
{
    private readonly PidDbActionService _pidDbActionService = new();

    public T GetByPid(string pid)
    {
        T pidModel = null;
        try
        {
            lock (Locker)
            {
                SQLite.DatabaseAdapter.IDatabaseConnection c = DbConnectionManager.Connection();
                pidModel = _pidDbActionService.GetByPid<T>(c, pid);
            }
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so a null result means either no matching row or a
            // failed query.
            Log.Error($"Failed to find {ClassName} by pid: {pid},", e);
        }

        return pidModel;
    }

    public List<T> GetByPids(IEnumerable<string> pids)
    {
        IEnumerable<string> preparedPids = PrepareStringKeys(pids);
        return GetByKeys(preparedPids.Cast<object>().ToArray(), "Pid");
    }

    /// <summary>
    /// Each key becomes SQL literal text with inner quotes doubled: a'b becomes 'a''b', and a null
    /// key becomes ''.
    /// </summary>
    private static IEnumerable<string> PrepareStringKeys(IEnumerable<string> stringKeys) => stringKeys.Select(stringKey => $"'{stringKey?.Replace("'", "''")}'").ToList();

    public long InsertAllIfNotExists(IEnumerable<T> models)
    {
        // This check enumerates models before the insert enumerates it again, so a one-shot
        // sequence would be consumed here.
        if (models.Any(x => string.IsNullOrEmpty(x.Pid)))
            throw new ArgumentException("Pid can't be null or empty!");
        try
        {
            lock (Locker)
            {
                DbConnectionManager.Connection().InsertOrIgnoreAll(models);
            }
        }
        catch (Exception e)
        {
            Log.Error("Failed to insert all if not exists of {0}'s", ClassName, e);
            throw;
        }

        // Always returns 1, regardless of how many rows were actually inserted or ignored.
        return 1;
    }
}

/*
 * Reads CloudMember rows from the shared sync database, adding a query for root entries to the pid
 * lookups inherited from PidRepository. Every query here and in the base class locks on the object
 * from the sync lock service. Any repository using that same service is therefore serialised with
 * this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;

namespace Core.DB;

public sealed class CloudSnapshotRepository : PidRepository<CloudMember>, ICloudSnapshotRepository
{
    private readonly ISyncDbLockerService _syncDbLockerService;

    private readonly IFile _file;

    public CloudSnapshotRepository(ILogger logger, ISyncDbLockerService syncDbLockerService, ISyncDbConnectionManager syncDbConnectionManager, IFile file) : base(logger,
        syncDbConnectionManager)
    {
        _syncDbLockerService = syncDbLockerService;
        _file = file;
    }

    /// <summary>
    /// Returning the service's lock means the base class's pid queries and GetRoot all lock on one
    /// shared object.
    /// </summary>
    protected override object Locker => _syncDbLockerService.Locker;

    public List<CloudMember> GetRoot()
    {
        try
        {
            lock (Locker)
            {
                return DbConnectionManager.Connection().Table<CloudMember>()
                    .Where(x => x.ParentPid == null)
                    .ToList();
            }
        }
        catch (Exception e)
        {
            Log.Error("Failed to find cloud member by parent pid: null,", e);
        }

        // A failed query is logged and then returns an empty list, so callers cannot tell a
        // failure apart from a database that has no root entries.
        return new List<CloudMember>();
    }
}

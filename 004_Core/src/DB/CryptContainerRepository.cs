/*
 * Keeps CryptContainer rows keyed by Luid in sync.db, where they are created once, inserted,
 * checked for and removed by Luid. Reads and writes lock on the sync lock service's object, but
 * table creation does not. If the table cannot be created, the whole database file is deleted so
 * that a later start begins from an empty database.
 */
using System;
using System.Collections.Generic;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using System.Linq;

namespace Core.DB;

public class CryptContainerRepository(ILogger logger, ISyncDbConnectionManager syncDbConnectionManager, IFile file, ISyncDbLockerService syncDbLockerService) : ICryptContainerRepository
{
    private readonly ILogger _logger = logger;
    private readonly ISyncDbConnectionManager _syncDbConnectionManager = syncDbConnectionManager;
    private readonly IFile _file = file;
    private readonly ISyncDbLockerService _syncDbLockerService = syncDbLockerService;

    public void InitializeDatabase()
    {
        try
        {
            _syncDbConnectionManager.Connection().CreateTable<CryptContainer>();
        }
        catch (Exception e)
        {
            _logger.Error("Failed to create database (cloud)sync.db.", e);
            string fullDbPath = _syncDbConnectionManager.GetFullDbPath();
            if (_file.Exists(fullDbPath))
            {
                // The path is the full sync.db path, so this removes every table in that database,
                // not only CryptContainer.
                _file.Delete(fullDbPath);
            }
        }
    }

    public void Insert(CryptContainer cryptContainer)
    {
        lock (_syncDbLockerService.Locker)
            _syncDbConnectionManager.Connection().Insert(cryptContainer);
    }

    [Obsolete("Do not use this to decide if an existing member is a crypt container! entries in this repository will be removed after local member entry is created. check isCrypt attribute of member and parent instead.")]
    public List<CryptContainer> GetAll()
    {
        lock (_syncDbLockerService.Locker)
            return _syncDbConnectionManager.Connection().Table<CryptContainer>().ToList();
    }

    public void DeleteByLuid(string luid)
    {
        lock (_syncDbLockerService.Locker)
        {
            var conn = _syncDbConnectionManager.Connection();
            // If no row has this Luid, nothing is deleted and no error is raised.
            var cryptContainer = conn.Table<CryptContainer>().FirstOrDefault(c => c.Luid == luid);
            if (cryptContainer != null)
            {
                conn.Delete(cryptContainer);
            }
        }
    }

    /// <summary>
    /// The lock is taken and released once per Luid, so other threads may run between two
    /// deletions. An empty list deletes nothing.
    /// </summary>
    public void DeleteByLuids(List<string> luidList)
    {
        foreach (var luid in luidList)
        {
            DeleteByLuid(luid);
        }
    }

    public bool Contains(string luid)
    {
        lock (_syncDbLockerService.Locker)
            return _syncDbConnectionManager.Connection().Table<CryptContainer>().SingleOrDefault(c => c.Luid == luid) != null;
    }

}

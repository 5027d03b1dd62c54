/*
 * Stores and reads multifolder records in the Multifolder table. It converts between the table
 * type Multifolder, whose RemoteName is relative to the current user's home, and IMultifolder work
 * items, whose RemotePath is absolute. Every public method takes the instance lock, opens a
 * connection from the manager and disposes it before returning, so calls on one repository run one
 * at a time. Lookups return the first matching row or null.
 */
using Common.UserManagement;
using MultifolderFeature.Common.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MultifolderFeature.Common.DB
{
    public interface IMultifolderRepository
    {
        void Add(Multifolder multifolder);
        void Remove(IMultifolder multifolder);
        IMultifolder? GetByPath(string path);
        IMultifolder? GetByLuid(string luid);
        IEnumerable<IMultifolder> GetAll();
        IMultifolder? GetByRemotePath(string remotePath);
        IEnumerable<string> GetMultifolderNames();
        IEnumerable<string> MultifolderPaths();
        int GetCount();
    }

    public class MultifolderRepository : IMultifolderRepository
    {
        private readonly IMultifolderDbConnectionManager _dbConnectionManager;
        private readonly IUserCache _userCache;

        public MultifolderRepository(IMultifolderDbConnectionManager dbConnectionManager, IUserCache userCache)
        {
            this._dbConnectionManager = dbConnectionManager;
            this._userCache = userCache;
        }

        /// <summary>
        /// Lock shared by all methods. Since the repository is registered as a single instance, it
        /// serializes database access for every caller that resolves it.
        /// </summary>
        private Object Locker { get; } = new Object();

        public void Add(Multifolder multifolder)
        {
            lock (Locker)
            {
                using var connection = _dbConnectionManager.Connection();
                {
                    // LocalMemberLuid is the primary key, so inserting a second record with the
                    // same luid violates it; nothing here catches that exception.
                    connection.Insert(multifolder);
                }
            }
        }

        public void Remove(IMultifolder multifolder)
        {
            lock (Locker)
            {
                this._userCache.TryGetCurrentUser(out var user);

                // The interface value is rebuilt as the table type before deletion, turning its
                // absolute RemotePath back into the home-relative RemoteName that is stored.
                var multifolderDbItem = new Multifolder()
                {
                    LocalMemberLuid = multifolder.LocalMemberLuid,
                    LocalPath = multifolder.LocalPath,
                    RemoteName = ToRemoteName(multifolder.RemotePath, user),
                    AddedDate = multifolder.AddedDate
                };
                using var connection = this._dbConnectionManager.Connection();
                connection.Delete(multifolderDbItem);
            }
        }

        public IMultifolder? GetByPath(string path)
        {
            lock (Locker)
            {
                _userCache.TryGetCurrentUser(out var user);

                using var connection = this._dbConnectionManager.Connection();
                // FirstOrDefault gives null when no row has this LocalPath, and the
                // null-conditional call then skips conversion. Otherwise the row becomes a work
                // item whose RemotePath is built from the user's home.
                var dbItems = connection.Query<Multifolder>("select * from Multifolder where LocalPath = ?;", new object[] { path }).FirstOrDefault()?.ToWorkItem(user.Home);
                return dbItems;
            }
        }

        public IMultifolder? GetByLuid(string luid)
        {
            lock (Locker)
            {
                _userCache.TryGetCurrentUser(out var user);

                using var connection = this._dbConnectionManager.Connection();
                var dbItems = connection.Query<Multifolder>("select * from Multifolder where LocalMemberLuid = ?;", new object[] { luid }).FirstOrDefault()?.ToWorkItem(user.Home);
                return dbItems;
            }

        }

        public IMultifolder? GetByRemotePath(string remotePath)
        {
            lock (Locker)
            {
                _userCache.TryGetCurrentUser(out var user);

                using var connection = _dbConnectionManager.Connection();
                // The absolute remote path is reduced to the stored form before the query, because
                // rows hold only the name below the home folder.
                string remoteName = ToRemoteName(remotePath, user);
                return connection.Query<Multifolder>("select * from Multifolder where RemoteName = ?;", new object[] { remoteName })
                                    .FirstOrDefault()?.ToWorkItem(user.Home);
            }
        }

        private static string ToRemoteName(string remotePath, InMemoryUser user)
        {
            // Reverses Multifolder.ToWorkItem: with Home "H", the path "H/Docs" becomes "Docs". A
            // path with no "H/" in it passes through unchanged.
            return remotePath.Replace(user.Home + "/", "");
        }

        public IEnumerable<IMultifolder> GetAll()
        {
            lock (Locker)
            {
                using var connection = this._dbConnectionManager.Connection();
                try
                {
                    _userCache.TryGetCurrentUser(out var user);

                    // ToList reads every row while the connection is open. The Select that builds
                    // work items is deferred and runs when the caller enumerates the result.
                    var multifolders = connection.Table<Multifolder>().ToList();
                    return multifolders.Select(m => m.ToWorkItem(user.Home));
                }
                catch (Exception) // table doesn't exist yet
                {
                    return new List<IMultifolder>();
                }
            }
        }

        public IEnumerable<string> GetMultifolderNames()
        {
            lock (Locker)
            {
                using var connection = this._dbConnectionManager.Connection();
                // Yields the last segment of each LocalPath, for example "Docs" for a path ending
                // in "/Docs". An error from a missing table reaches the caller here.
                return connection.Table<Multifolder>().ToList().Select(mf => Path.GetFileName(mf.LocalPath));
            }
        }

        public IEnumerable<string> MultifolderPaths()
        {
            lock (Locker)
            {
                using var connection = this._dbConnectionManager.Connection();
                return connection.Table<Multifolder>().ToList().Select(mf => mf.LocalPath);
            }
        }

        public int GetCount()
        {
            lock (Locker)
            {
                using var connection = this._dbConnectionManager.Connection();
                // count(0) counts every row, giving 0 for an empty table.
                return connection.ExecuteScalar<int>("select count(0) from Multifolder");
            }
        }
    }
}

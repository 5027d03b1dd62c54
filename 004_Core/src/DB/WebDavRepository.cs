/*
 * Keeps one WebDavConfig row per account in its own database behind a private lock. Reads and
 * writes log and swallow exceptions, returning null or 0. Only InitializeDatabase rethrows, after
 * deleting the database file. InsertOrUpdateByAccount is the upsert path: it looks up the account
 * and either updates the existing row or inserts a new one.
 */
using System.Linq;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;

namespace Core.DB
{
    public sealed class WebDavRepository : IWebDavRepository
    {
        private readonly ILogger _log;
        private readonly IWebDavConfigDbConnectionManager _dbConnectionManager;
        private readonly IFile _file;
        /// <summary>
        /// This lock is private to the instance, so it orders only this repository's own calls.
        /// </summary>
        private readonly object _locker = new object();

        public WebDavRepository(ILogger logger, IWebDavConfigDbConnectionManager webDavConfigDbConnectionManager, IFile file)
        {
            _log = logger;
            _dbConnectionManager = webDavConfigDbConnectionManager;
            _file = file;
        }

        public WebDavConfig GetConfigByAccount(string account)
        {
            try
            {
                lock (_locker)
                {
                    // This returns the first match, and null both when none exists and when the
                    // query fails.
                    return GetDatabaseConnection().Table<WebDavConfig>().FirstOrDefault(c => c.Account == account);
                }
            }
            catch (System.Exception exception)
            {
                _log.Error("Cannot get webDavConfig", exception);
            }
            return null;
        }

        public void InsertOrUpdateByAccount(WebDavConfig webDavConfig)
        {
            // The lookup and the write take the lock separately. A failed lookup also yields null,
            // which sends the config down the insert branch.
            var existingConfig = GetConfigByAccount(webDavConfig.Account);

            if (existingConfig != null)
            {
                // The stored row's Id is copied onto the incoming object so the update is made
                // with that Id.
                webDavConfig.Id = existingConfig.Id;
                UpdateWebDavConfig(webDavConfig);
            }
            else
            {
                InsertWebDavConfig(webDavConfig);
            }
        }

        public void UpdateWebDavConfig(WebDavConfig webDavConfig)
        {
            try
            {
                lock (_locker)
                {
                    var conn = GetDatabaseConnection();
                    conn.Update(webDavConfig);
                }
            }
            catch (System.Exception e)
            {
                _log.Error("Failed to update config for " + webDavConfig.Account, e);
            }
        }

        public long DeleteConfigByAccount(string account)
        {
            long rowCount = 0;
            try
            {
                lock (_locker)
                {
                    var conn = GetDatabaseConnection();

                    // The account is bound as a parameter. The result is the number of deleted
                    // rows, which is 0 when nothing matched or the query failed.
                    var query = "DELETE FROM WebDavConfig WHERE Account = ?";
                    rowCount = conn.Execute(query, account);
                }
            }
            catch (System.Exception exception)
            {
                _log.Error("Cannot delete webDavConfig of " + account, exception);
            }

            return rowCount;
        }

        private void InsertWebDavConfig(WebDavConfig webDavConfig)
        {
            try
            {
                lock (_locker)
                {
                    var conn = GetDatabaseConnection();
                    conn.Insert(webDavConfig);
                }
            }
            catch (System.Exception exception)
            {
                _log.Error("Cannot save webDavConfig of " + webDavConfig.Alias, exception);
            }
        }

        /// <summary>
        /// No lock is taken here. On failure the file is removed so the next run starts from an
        /// empty database, and the exception is rethrown.
        /// </summary>
        public void InitializeDatabase()
        {
            var dbPath = _dbConnectionManager.GetFullDbPath();

            try
            {
                var conn = GetDatabaseConnection();
                conn.CreateTable<WebDavConfig>();
            }
            catch (System.Exception e)
            {
                _log.Error("Failed to create database webDavConfig.db.", e);
                if (System.IO.File.Exists(dbPath))
                {
                    _file.Delete(dbPath);
                }

                throw;
            }
        }

        /// <summary>
        /// Every operation fetches its connection through this call to the connection manager.
        /// </summary>
        private SQLite.DatabaseAdapter.IDatabaseConnection GetDatabaseConnection()
        {
            return _dbConnectionManager.Connection();
        }
    }
}

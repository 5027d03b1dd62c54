/*
 * Abstract base for single-table repositories. Each public operation takes the subclass's Locker,
 * fetches a connection from the connection manager and runs a CRUD call or raw SQL against the
 * table named after T. Failures are logged and rethrown, and a FileNotFoundException gets its own
 * message naming the database. The key-based helpers build IN lists by writing the key values
 * straight into the SQL text.
 */
using Common.DB.Models.BaseModels;
using Common.Logging;
using SQLite.DatabaseAdapter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Core.DB
{
    public abstract class Repository<T> : IRepository<T> where T : BaseModel, new()
    {
        /// <summary>
        /// This field is not readonly, so a subclass can replace the connection manager after
        /// construction.
        /// </summary>
        protected IDbConnectionManager DbConnectionManager;
        protected readonly ILogger Log;
        protected readonly string ClassName;
        /// <summary>
        /// Each subclass picks the lock. Returning an object shared with other repositories
        /// serializes their operations on the same database.
        /// </summary>
        protected abstract object Locker { get; }

        /// <summary>
        /// This is read only in log messages and is never set in this class, so it stays null
        /// unless a subclass assigns it.
        /// </summary>
        protected string DbName { get; set; }

        protected Repository(ILogger logger, IDbConnectionManager dbConnectionManager)
        {
            // The type name doubles as the table name in the raw SQL of DeleteAll and the key
            // helpers.
            ClassName = typeof(T).Name;
            Log = logger;
            DbConnectionManager = dbConnectionManager;
        }

        public long Update(T model)
        {
            try
            {
                lock (Locker)
                {
                    var retVal = DbConnectionManager.Connection().Update(model);
                    return retVal;
                }
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                Log.Error("Database file {0} not found for {1}'s", DbName, ClassName, fileNotFoundException);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("Failed to update {0} | Id: {1}", ClassName, model.Id, e);
                throw;
            }
        }

        public long UpdateAll(IEnumerable<T> models)
        {
            try
            {
                lock (Locker)
                {
                    var retVal = DbConnectionManager.Connection().UpdateAll(models);
                    return retVal;
                }
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                Log.Error("Database file {0} not found for {1}'s", DbName, ClassName, fileNotFoundException);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("Failed to update list of {0}'s", ClassName, e);
                throw;
            }
        }

        /// <summary>
        /// Any count other than 1 throws inside the try. That exception is then caught by the
        /// general handler, logged a second time and rethrown.
        /// </summary>
        public long Insert(T model)
        {
            try
            {
                lock (Locker)
                {
                    var retVal = DbConnectionManager.Connection().Insert(model);
                    if (retVal == 1)
                    {
                        return model.Id;
                    }

                    throw new Exception($"Failed to insert {ClassName} | Inserted : {retVal}");
                }
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                Log.Error("Database file {0} not found for {1}'s", DbName, ClassName, fileNotFoundException);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("Failed to insert {0}", ClassName, e);
                throw;
            }
        }

        public long Delete(T model)
        {
            try
            {
                lock (Locker)
                {
                    var retVal = DbConnectionManager.Connection().Delete(model);
                    return retVal;
                }
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                Log.Error("Database file {0} not found for {1}'s", DbName, ClassName, fileNotFoundException);
                throw;
            }
            catch (Exception e)
            {
                // The null-conditional lets the log line be written even when a null model caused
                // the failure.
                Log.Error("Failed to delete {0} | Id: {1}", ClassName, model?.Id, e);
                throw;
            }
        }

        public void DeleteAll()
        {
            try
            {
                lock(Locker)
                {
                    var conn = DbConnectionManager.Connection();
                    // There is no WHERE clause, so every row of the table is removed.
                    string query = $"delete from {ClassName}";
                    conn.Execute(query);
                }
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                Log.Error("Database file {0} not found for {1}'s", DbName, ClassName, fileNotFoundException);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("Failed to delete all {0}'s", ClassName, e);
                throw;
            }
        }

        public List<T> GetAll()
        {
            try
            {
                lock (Locker)
                {
                    var modelList = DbConnectionManager.Connection().Table<T>().ToList();

                    return modelList;
                }
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                Log.Error("Database file {0} not found for {1}'s", DbName, ClassName, fileNotFoundException);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("Failed to get all {0}'s", ClassName, e);
                throw;
            }
        }

        /// <summary>
        /// This overload fetches its own connection and runs the delete inside a transaction on it.
        /// </summary>
        protected void DeleteByKeys(object[] keyValues, string keyName)
        {
            try
            {
                lock (Locker)
                {
                    var conn = DbConnectionManager.Connection();

                    conn.RunInTransaction(() =>
                    {
                        DeleteByKeys(keyValues.ToList(), keyName, conn);
                    });
                }
            }
            catch (Exception e)
            {
                Log.Error("Failed to delete {0}'s by keys", ClassName, e);
                throw;
            }
        }

        /// <summary>
        /// This overload is for callers that already hold a connection, for example inside their
        /// own transaction. It starts no transaction, and re-entering the lock on the same thread
        /// does not block.
        /// </summary>
        protected void DeleteByKeys(object[] keyValues, string keyName, IDatabaseConnection conn)
        {
            try
            {
                lock (Locker)
                {
                    DeleteByKeys(keyValues.ToList(), keyName, conn);
                }
            }
            catch (Exception e)
            {
                Log.Error("Failed to delete {0}'s by keys", ClassName, e);
                throw;
            }
        }

        private void DeleteByKeys(IEnumerable<object> keyValues, string keyName, IDatabaseConnection conn)
        {
            // Values are written as their ToString text without quoting, which suits numeric keys.
            // Example: keys {3, 7} with keyName "LocalMemberId" on Subscription give "delete from
            // Subscription where LocalMemberId in (3,7)".
            string inSequence = String.Join(",", keyValues);
            var query = $"delete from {ClassName} where {keyName} in ({inSequence})";
            conn.Execute(query);
        }

        /// <summary>
        /// Use this method for finding all rows where any of keyValues equals to value of column keyName
        /// </summary>
        protected List<T> GetByKeys(object[] keyValues, string keyName)
        {
            try
            {
                lock (Locker)
                {
                    var conn = DbConnectionManager.Connection();

                    // The keyed helpers have no separate FileNotFoundException handler, so every
                    // failure gets the same log message.
                    return GetByKeys(keyValues, keyName, conn);
                }
            }
            catch (Exception e)
            {
                Log.Error("Failed to get {0}'s by keys", ClassName, e);
                throw;
            }
        }

        private List<T> GetByKeys(IEnumerable<object> keyValues, string keyName, IDatabaseConnection conn)
        {
            // Built the same way as the delete. Keys {3, 7} give "select * from T where keyName in
            // (3,7)", with the table and column names filled in.
            var inSequence = string.Join(",", keyValues);
            var query = $"select * from {ClassName} where {keyName} in ({inSequence})";

            return conn.Query<T>(query);
        }
    }
}

/*
 * Wraps the library's connection pool so callers get lockable connections through
 * IDatabaseConnectionPool.
 */
namespace SQLite.DatabaseAdapter
{
    public class SQLiteNetDatabaseConnectionPool : IDatabaseConnectionPool
    {
        internal SQLiteConnectionPool Instance { get; }

        internal SQLiteNetDatabaseConnectionPool(SQLiteConnectionPool instance)
        {
            Instance = instance;
        }

        /// <summary>
        /// Each read builds a new wrapper, but all of them share the library's one shared pool.
        /// </summary>
        public static IDatabaseConnectionPool Shared
        {
            get { return new SQLiteNetDatabaseConnectionPool(SQLiteConnectionPool.Shared); }
        }

        public IDatabaseConnectionWithLock GetReadWriteConnectionWithLock(string databasePath)
        {
            var location = new SQLiteConnectionString(databasePath, false);
            // The wrapper's base constructor reruns the db_config step on the pooled connection
            // every call.
            return new SQLiteNetDatabaseConnectionWithLock(Instance.GetConnection(location));
        }
    }
}

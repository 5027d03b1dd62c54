// Stand-in for sqlite-net's connection pool: the sqlite-net-pcl package keeps its own
// SQLiteConnectionPool internal, so 019_SQLiteDatabaseAdapter compiles this one in its place.
using System.Collections.Generic;

namespace SQLite
{
    /// <summary>
    /// One shared connection per database path, opened on first use and kept open.
    /// </summary>
    public class SQLiteConnectionPool
    {
        private readonly Dictionary<string, SQLiteConnectionWithLock> _connections = new();

        public static SQLiteConnectionPool Shared { get; } = new();

        public SQLiteConnectionWithLock GetConnection(SQLiteConnectionString connectionString)
        {
            lock (_connections)
            {
                if (!_connections.TryGetValue(connectionString.UniqueKey, out var connection))
                {
                    connection = new SQLiteConnectionWithLock(connectionString);
                    _connections.Add(connectionString.UniqueKey, connection);
                }
                return connection;
            }
        }
    }
}

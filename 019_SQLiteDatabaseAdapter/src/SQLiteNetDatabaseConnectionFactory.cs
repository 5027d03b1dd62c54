/*
 * Builds SQLiteNetDatabaseConnection instances in four ways: default open settings from the path
 * alone, the same with a busy timeout, read-write on an existing database, or read-write creating
 * the file when it is missing. Each call returns a new connection that the caller must dispose.
 */
using System;

namespace SQLite.DatabaseAdapter
{
    public class SQLiteNetDatabaseConnectionFactory : IDatabaseConnectionFactory
    {
        public IDatabaseConnection CreateDefaultConnection(string databasePath)
        {
            return new SQLiteNetDatabaseConnection(databasePath);
        }

        public IDatabaseConnection CreateDefaultConnection(string databasePath, TimeSpan busyTimeout)
        {
            return new SQLiteNetDatabaseConnection(databasePath)
                   {
                       BusyTimeout = busyTimeout
                   };
        }

        public IDatabaseConnection CreateReadWriteConnection(string databasePath)
        {
            return new SQLiteNetDatabaseConnection(databasePath, SQLiteOpenFlags.ReadWrite);
        }

        public IDatabaseConnection CreateDatabaseAndReadWriteConnection(string databasePath)
        {
            return new SQLiteNetDatabaseConnection(databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
        }
    }
}

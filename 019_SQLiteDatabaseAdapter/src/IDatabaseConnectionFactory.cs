/*
 * Opens a connection to a database path with default settings and an optional busy timeout,
 * read-write, or read-write creating the database.
 */
using System;

namespace SQLite.DatabaseAdapter
{
    public interface IDatabaseConnectionFactory
    {
        IDatabaseConnection CreateDefaultConnection(string databasePath);
        IDatabaseConnection CreateDefaultConnection(string databasePath, TimeSpan busyTimeout);
        IDatabaseConnection CreateReadWriteConnection(string databasePath);
        IDatabaseConnection CreateDatabaseAndReadWriteConnection(string databasePath);
    }
}

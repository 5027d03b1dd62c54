/*
 * Hands out a lockable read-write connection for a database path.
 */
namespace SQLite.DatabaseAdapter
{
    public interface IDatabaseConnectionPool
    {
        IDatabaseConnectionWithLock GetReadWriteConnectionWithLock(string databasePath);
    }
}

/*
 * Adds Lock to the connection adapter by keeping the library's lockable connection; other calls
 * reach that connection through the base class.
 */
using System;

namespace SQLite.DatabaseAdapter
{
    internal class SQLiteNetDatabaseConnectionWithLock : SQLiteNetDatabaseConnection, IDatabaseConnectionWithLock
    {
        internal SQLiteConnectionWithLock Instance { get; }

        internal SQLiteNetDatabaseConnectionWithLock(SQLiteConnectionWithLock instance) : base(instance)
        {
            Instance = instance;
        }

        public IDisposable Lock()
        {
            return Instance.Lock();
        }
    }
}

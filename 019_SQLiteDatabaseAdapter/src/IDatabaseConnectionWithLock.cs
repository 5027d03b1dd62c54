/*
 * A connection that also returns a disposable lock from Lock.
 */
using System;

namespace SQLite.DatabaseAdapter
{
    public interface IDatabaseConnectionWithLock : IDatabaseConnection
    {
        IDisposable Lock();
    }
}

/*
 * Adapts a sqlite-net SQLiteConnection to IDatabaseConnection, mostly by passing each call through
 * to the one wrapped connection. It adds batch inserts and updates that run every item inside
 * RunInTransaction and sum the affected-row counts. RunInTransaction opens a savepoint, runs the
 * action and releases the savepoint, and it rolls back before rethrowing on any failure. IsOpen is
 * the wrapper's own flag, set on construction and cleared by Close or Dispose. The wrapped
 * connection is disposed by Dispose or else by the finalizer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SQLite.DatabaseAdapter
{
    public class SQLiteNetDatabaseConnection : IDatabaseConnection
    {
        /// <summary>
        /// Disposed by Dispose and by the finalizer, including a pooled connection handed in by the
        /// lock subclass.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;

        /// <summary>
        /// A flag of this wrapper, not read from the connection; Close and Dispose clear it even
        /// when they throw.
        /// </summary>
        public bool IsOpen { get; private set; }

        protected SQLiteNetDatabaseConnection(SQLiteConnection sqLiteConnection)
        {
            _sqLiteConnection = sqLiteConnection;
            // SQLite's default, which the served e_sqlite3 build turns off (SQLITE_DBCONFIG_DQS_DML):
            // a double-quoted word that names no column reads as a string.
            SQLitePCL.raw.sqlite3_db_config(sqLiteConnection.Handle, 1013, 1, out _);
            IsOpen = true;
        }

        public SQLiteNetDatabaseConnection(string databasePath) : this(new SQLiteConnection(databasePath, true))
        { }

        public SQLiteNetDatabaseConnection(string databasePath, SQLiteOpenFlags openFlags) : this(new SQLiteConnection(databasePath, openFlags, true))
        { }

        /// <summary>
        /// Exceptions are swallowed because one escaping a finalizer ends the process.
        /// </summary>
        ~SQLiteNetDatabaseConnection()
        {
            try
            {
                _sqLiteConnection.Dispose();
            }
            catch
            { }
        }

        public TimeSpan BusyTimeout
        {
            get => _sqLiteConnection.BusyTimeout;
            set => _sqLiteConnection.BusyTimeout = value;
        }

        public void CreateTable<T>()
        {
            _sqLiteConnection.CreateTable<T>(CreateFlags.None);
        }

        public IDatabaseTableQuery<T> Table<T>() where T : new()
        {
            return new SQLiteNetDatabaseTableQuery<T>(_sqLiteConnection.Table<T>());
        }

        public int Execute(string query, params object[] args)
        {
            return _sqLiteConnection.Execute(query, args);
        }

        public List<T> Query<T>(string query, params object[] args) where T : new()
        {
            return _sqLiteConnection.Query<T>(query, args);
        }

        public int Update(object obj)
        {
            return _sqLiteConnection.Update(obj);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            try
            {
                _sqLiteConnection.Dispose();
                // Reached only after a successful dispose, so if disposal throws, the finalizer
                // still runs later.
                GC.SuppressFinalize(this);
            }
            finally
            {
                IsOpen = false;
            }
        }

        public int Insert(object obj)
        {
            return _sqLiteConnection.Insert(obj);
        }

        public int InsertOrReplace(object obj)
        {
            return _sqLiteConnection.InsertOrReplace(obj);
        }

        public int InsertOrIgnoreAll(IEnumerable objects)
        {
            // Summed inside the lambda; if any insert throws, the exception propagates and no
            // partial count is returned.
            var c = 0;
            RunInTransaction(
                () =>
                    {
                        foreach (var obj in objects)
                        {
                            // Example: three objects, one repeating an existing key, give 2, since
                            // an ignored insert changes no rows.
                            c += InsertOrIgnore(obj);
                        }
                    });
            return c;
        }

        private int InsertOrIgnore(object obj)
        {
            // Null items count 0; this check must come before GetType, which would throw on null.
            if (obj == null)
            {
                return 0;
            }

            // The runtime type picks the mapping, so one batch may mix mapped classes.
            return _sqLiteConnection.Insert(obj, "OR IGNORE", obj.GetType());
        }

        public int UpdateAll(IEnumerable objects)
        {
            var c = 0;
            RunInTransaction(
                () =>
                    {
                        foreach (var r in objects)
                        {
                            c += _sqLiteConnection.Update(r);
                        }
                    });
            return c;
        }

        public void RunInTransaction(Action action)
        {
            try
            {
                // Release runs only if the action returns; in SQLite it merges the savepoint into
                // an outer transaction, or commits when none is open.
                var transactionPoint = SaveTransactionPoint();
                action();
                Release(transactionPoint);
            }
            catch (SQLiteException ex) when(ex.IsDiscIsFullBySqLite())
            {
                // A failing rollback is swallowed so the caller still gets the original disk-full
                // exception.
                try
                {
                    _sqLiteConnection.RollbackTo(null);
                }
                catch (SQLiteException)
                {
                    // ignored
                }

                throw;
            }
            catch (Exception)
            {
                // Here an exception from Rollback would replace the original one; this branch also
                // catches other failures, including those from SaveTransactionPoint and Release.
                Rollback();
                throw;
            }
        }

        public int Delete(object objectToDelete)
        {
            return _sqLiteConnection.Delete(objectToDelete);
        }

        public T ExecuteScalar<T>(string query, params object[] args)
        {
            return _sqLiteConnection.ExecuteScalar<T>(query, args);
        }

        public T Find<T>(object pk) where T : new()
        {
            return _sqLiteConnection.Find<T>(pk);
        }

        public void Close()
        {
            try
            {
                // Close does not suppress the finalizer, which still disposes the connection
                // later.
                _sqLiteConnection.Close();
            }
            finally
            {
                IsOpen = false;
            }
        }

        public int InsertAll(IEnumerable objects)
        {
            var c = 0;
            RunInTransaction(
                () =>
                    {
                        foreach (var obj in objects)
                        {
                            c += _sqLiteConnection.Insert(obj);
                        }
                    });
            return c;
        }

        public IDatabaseTableInfo GetTableInfo(string tableName)
        {
            return new SQLiteNetDatabaseTableInfo(_sqLiteConnection.GetTableInfo(tableName));
        }

        public IDatabaseCommand CreateCommand(string cmdText, params object[] ps)
        {
            return new SQLiteNetDatabaseCommand(_sqLiteConnection.CreateCommand(cmdText, ps));
        }

        public void BeginTransaction()
        {
            _sqLiteConnection.BeginTransaction();
        }

        public void Commit()
        {
            _sqLiteConnection.Commit();
        }

        public void Rollback()
        {
            _sqLiteConnection.Rollback();
        }

        public string SaveTransactionPoint()
        {
            return _sqLiteConnection.SaveTransactionPoint();
        }

        public void Release(string transactionPoint)
        {
            _sqLiteConnection.Release(transactionPoint);
        }
    }
}

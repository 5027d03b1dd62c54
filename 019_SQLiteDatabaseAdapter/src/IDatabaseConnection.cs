/*
 * Defines the connection contract callers use instead of the library types: object inserts,
 * updates and deletes, raw SQL, typed queries, table creation and schema reads. Transactions come
 * whole, through BeginTransaction, Commit and Rollback, or as named savepoints, where the string
 * SaveTransactionPoint returns must be handed back to Release. Disposing ends the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SQLite.DatabaseAdapter
{
    public interface IDatabaseConnection : IDisposable
    {
        bool IsOpen { get; }

        void CreateTable<T>();
        IDatabaseTableQuery<T> Table<T>() where T : new();
        int Insert(object obj);
        int InsertOrReplace(object obj);
        int InsertOrIgnoreAll(IEnumerable objects);
        int Execute(string query, params object[] args);
        List<T> Query<T>(string query, params object[] args) where T : new();
        int Update(object obj);
        int UpdateAll(IEnumerable objects);
        void RunInTransaction(Action action);
        int Delete(object objectToDelete);
        T ExecuteScalar<T>(string query, params object[] args);
        T Find<T>(object pk) where T : new();
        void Close();
        int InsertAll(IEnumerable objects);
        IDatabaseTableInfo GetTableInfo(string tableName);
        IDatabaseCommand CreateCommand(string cmdText, params object[] ps);
        void BeginTransaction();
        void Commit();
        void Rollback();
        string SaveTransactionPoint();
        void Release(string transactionPoint);
    }
}

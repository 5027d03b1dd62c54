/*
 * Generic helpers for BasePidModel tables on a connection the caller supplies. They look up rows
 * by Pid, insert a row unless its Pid already exists, delete lists of Pids in batches, and clear
 * Chash on LocalMember rows up the ParentId chain. The class holds no state beyond the batch size,
 * so the caller owns the connection and any locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using SQLite.DatabaseAdapter;

namespace Core.DB
{
    public class PidDbActionService
    {
        /// <summary>
        /// SQLite's default limit on bound parameters per statement is 999, so each DELETE binds at
        /// most this many Pids.
        /// </summary>
        private const int SQLiteMaxVarCount = 999;

        public T GetByPid<T>(IDatabaseConnection conn, string pid) where T : BasePidModel, new()
        {
            // The query is deferred, so Count and FirstOrDefault each run against the table. Two
            // or more rows for one Pid throw, and no row returns null.
            var pidQuery = conn.Table<T>().Where(x => x.Pid == pid);

            if (pidQuery.Count() > 1)
            {
                throw new Exception($"Inconsistency in {typeof(T).Name} db. More then one entry for pid {pid}");
            }

            return pidQuery.FirstOrDefault();
        }

        /// <summary>
        /// If a row with the model's Pid exists, its Id is returned and the model is not written.
        /// Otherwise the model is inserted and its Id returned when exactly one row is reported,
        /// and any other count throws.
        /// </summary>
        public long InsertIfNotExists<T>(IDatabaseConnection conn, T model) where T : BasePidModel, new()
        {
            if (conn == null)
            {
                throw new ArgumentException("Database connection was not opened");
            }

            var exists = conn.Table<T>().FirstOrDefault(x => x.Pid == model.Pid);

            if (exists != null)
            {
                return exists.Id;
            }

            var res = conn.Insert(model);
            if (res == 1)
            {
                return model.Id;
            }

            throw new Exception($"Failed to insert {typeof(T).Name} | Inserted : {res}");
        }

        public long InsertAllIfNotExists<T>(IDatabaseConnection conn, IEnumerable<T> models) where T : BasePidModel, new()
        {
            // Rows whose insert is ignored are skipped silently, and the method returns 1 whatever
            // number of rows was written.
            conn.InsertOrIgnoreAll(models);
            return 1;
        }

        public void DeleteByPids<T>(IDatabaseConnection databaseConnection, List<string> pids) where T : BasePidModel, new()
        {
            // Example: 1500 Pids give 1500 / 999 + 1 = 2 pages, deleting 999 and then 501. An
            // empty list gives 0 pages and no statement.
            var numFullPages = CalculateDeleteByPidPageCount(pids.Count, SQLiteMaxVarCount);

            for (int i = 0; i < numFullPages; i++)
            {
                var pidsPage = pids.Skip(i * SQLiteMaxVarCount).Take(SQLiteMaxVarCount).ToList();
                DeleteByPidsInternal<T>(databaseConnection, pidsPage);
            }
        }

        private static int CalculateDeleteByPidPageCount(int pidCount, int maxPageSize)
        {
            if (pidCount <= 0 || maxPageSize <= 0)
            {
                return 0;
            }

            return (pidCount / maxPageSize) + 1;
        }

        private static void DeleteByPidsInternal<T>(IDatabaseConnection databaseConnection, IReadOnlyList<string> pids) where T : BasePidModel, new()
        {
            // The table name is the model's type name, so the class name must match the SQLite
            // table.
            var tableName = typeof(T).Name;
            // Placeholders restart at @0 on each page. A page of three Pids gives "@0,@1,@2", and
            // the binds below use the same names.
            var parameterList = string.Join(",", pids.Select((pid, index) => $"@{index}"));
            var deleteChildrenStatementText = $"DELETE FROM {tableName} WHERE Pid IN ({parameterList})";
            var command = databaseConnection.CreateCommand(deleteChildrenStatementText);
            BindParameters(pids, command);
            command.ExecuteNonQuery();
        }

        private static void BindParameters(IReadOnlyList<string> ps, IDatabaseCommand command)
        {
            for (var i = 0; i < ps.Count; i++)
            {
                command.Bind($"@{i}", ps[i]);
            }
        }

        public void InvalidateChashesRecursivelyInLocalMember(IDatabaseConnection sqliteConnection, List<LocalMember> localMembers)
        {
            foreach (LocalMember localMember in localMembers)
            {
                SetChashNullRecursively(sqliteConnection, localMember);
            }
        }

        /// <summary>
        /// Sets Chash to null and saves the row, then loads the row whose Id equals this row's
        /// ParentId and repeats. The walk stops when no such row exists. Each list entry walks its
        /// own chain, so shared ancestors are updated more than once.
        /// </summary>
        private static void SetChashNullRecursively(IDatabaseConnection sqliteConnection, LocalMember currentElement)
        {
            currentElement.Chash = null;
            sqliteConnection.Update(currentElement);
            LocalMember childElement = sqliteConnection.Table<LocalMember>().SingleOrDefault(m => m.Id == currentElement.ParentId);
            if (childElement != null)
            {
                SetChashNullRecursively(sqliteConnection, childElement);
            }
        }
    }
}

/*
 * Exposes a table's column list as IDatabaseColumnInfo items, converting each library ColumnInfo
 * lazily as it is enumerated.
 */
using System.Collections;
using System.Collections.Generic;

namespace SQLite.DatabaseAdapter
{
    public class SQLiteNetDatabaseTableInfo : IDatabaseTableInfo
    {
        private readonly List<SQLiteConnection.ColumnInfo> _columnInfos;

        public SQLiteNetDatabaseTableInfo(List<SQLiteConnection.ColumnInfo> columnInfos)
        {
            _columnInfos = columnInfos;
        }

        public IEnumerator<IDatabaseColumnInfo> GetEnumerator()
        {
            foreach (var item in _columnInfos)
            {
                // Fresh objects on every enumeration, so edits to them never reach the stored list
                // or later passes.
                yield return new SQLiteNetDatabaseColumnInfo
                             {
                                 Name = item.Name,
                                 NotNull = item.notnull
                             };
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

using System.Collections.Generic;

namespace SQLite.DatabaseAdapter
{
    /// <summary>
    /// The columns of a table, as read from table metadata; a missing table has none.
    /// </summary>
    public interface IDatabaseTableInfo : IEnumerable<IDatabaseColumnInfo>
    {
    }
}

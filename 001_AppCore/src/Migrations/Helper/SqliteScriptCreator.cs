namespace App.Core.Migrations.Helper
{
    /// <summary>
    /// Writes the SQLite statements the migration steps run. CopyAndMapColumn hands the modifier the
    /// origin column's name and uses the SQL expression it returns as the new value of each row.
    /// </summary>
    public class SqliteScriptCreator : ISqliteScriptCreator
    {
        public string AddColumnToTable(string table, string newColumn, string columnType) => $"ALTER TABLE {table} ADD COLUMN '{newColumn}' {columnType}";

        public string RenameColumn(string table, string oldColumn, string newColumnName) => $"ALTER TABLE {table} RENAME COLUMN {oldColumn} TO {newColumnName}";

        public string CopyAndMapColumn(string table, string originColumn, string targetColumn, Func<string, string> modifier) => $"UPDATE {table} SET {targetColumn} = {modifier(originColumn)}";

        public string DeleteTable(string table) => $"DROP TABLE {table}";

        public string RenameTable(string oldName, string newName) => $"ALTER TABLE {oldName} RENAME TO {newName}";
    }
}

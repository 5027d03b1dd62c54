/*
 * Each method returns a string built from table and column names for one table or column change.
 * CopyAndMapColumn also takes a string-to-string modifier for the copied values.
 */
namespace App.Core.Migrations.Helper
{
    public interface ISqliteScriptCreator
    {
        string AddColumnToTable(string table, string newColumn, string columnType);

        string RenameColumn(string table, string oldColumn, string newColumnName);
        
        string CopyAndMapColumn(string table, string originColumn, string targetColumn, Func<string, string> modifier);

        string DeleteTable(string table);

        string RenameTable(string oldName, string newName);
    }
}

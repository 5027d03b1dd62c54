/*
 * Data class carrying a single Account string property.
 */
using SQLite;

namespace App.Core.Migrations.DeleteDuplicateEntriesMigrationStep;

public class User
{
    public string Account { get; set; }
}

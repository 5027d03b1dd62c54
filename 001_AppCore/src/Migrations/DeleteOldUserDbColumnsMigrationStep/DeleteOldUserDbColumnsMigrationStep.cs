/*
 * Execute opens the user database, reads the column names of the current User table and keeps,
 * from the 1.3 layout, those the old table has. It then creates User_Temp with the full layout,
 * copies the kept columns into it, drops User and renames User_Temp. Any exception is logged as a
 * warning and returned as Failed instead of being thrown.
 */
using App.Core.Migrations.UserDbEncryptionMigrationStep;
using App.Core.Services;
using Common.Logging;
using SQLite;

namespace App.Core.Migrations.DeleteOldUserDbColumnsMigrationStep
{
    /// <summary>
    /// Rebuilds the User table with the 1.3 column layout, so columns that version no longer knows
    /// are dropped. Kept columns take their old values; a kept column the old table lacks is NULL.
    /// </summary>
    public class DeleteOldUserDbColumnsMigrationStep : IMigrationStep
    {
        private const string KeptColumns = "'Account' varchar, 'Alias' varchar, 'Description' varchar, 'Email' varchar, 'Home' varchar, 'HomeId' varchar, 'IsAdmin' integer, 'IsOwner' integer, 'RefreshToken' varchar, 'UserKeyPassword' varchar, 'IsSelectiveSyncActive' integer, " +
            "'HasBackupEnabled' integer, 'FenbeNixSkin' varchar, 'FenbeNixLanguage' varchar, 'AccessToken' varchar, 'SyncFolderPath' varchar, 'IsPublicFolderSyncEnabled' integer, 'HasWebDavFeature' integer, 'IsWebDavFeatureEnabled' integer, 'HasCryptEnabled' integer, " +
            "'Id' integer primary key autoincrement not null";

        private readonly ILogger _logger;
        private readonly IUserDbPathProvider _userDbPathProvider;

        public DeleteOldUserDbColumnsMigrationStep(ILogger logger, IUserDbPathProvider userDbPathProvider)
        {
            _logger = logger;
            _userDbPathProvider = userDbPathProvider;
        }

        public MigrationResult Execute()
        {
            try
            {
                using var connection = new SQLiteConnection(_userDbPathProvider.FullDbPath, false);
                var oldColumns = connection.GetTableInfo("User").Select(column => column.Name).ToList();
                // Splitting each definition on quotes gives the name as element 1, so " 'Alias'
                // varchar" yields Alias. This relies on no definition holding a comma. Filtering
                // by oldColumns keeps the INSERT from naming a column User lacks.
                var copiedColumns = string.Join(", ", KeptColumns.Split(',').Select(definition => definition.Trim().Split('\'')[1]).Where(oldColumns.Contains));

                // The whole rebuild runs in one transaction, so a failed statement leaves User as it was.
                connection.RunInTransaction(() =>
                {
                    connection.Execute($"CREATE TABLE User_Temp({KeptColumns})");
                    // The same list on both sides pairs columns by position. Id is copied when
                    // present, so existing row ids are kept.
                    connection.Execute($"INSERT INTO User_Temp ({copiedColumns}) SELECT {copiedColumns} FROM User");
                    connection.Execute("DROP TABLE User");
                    // The rename can only come after the drop, since the name User must be free
                    // first.
                    connection.Execute("ALTER TABLE User_Temp RENAME TO User");
                });

                _logger.Info("Executed migration step DeleteOldUserDbColumnsMigrationStep");
                return MigrationResult.Success;
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to execute migration step DeleteOldUserDbColumnsMigrationStep", e);
                return MigrationResult.Failed;
            }
        }
    }
}

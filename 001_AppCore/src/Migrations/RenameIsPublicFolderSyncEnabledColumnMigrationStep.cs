/*
 * Renames the IsPublicFolderSyncEnabled column of the User table in the user database to
 * IsTeamFolderSyncEnabled. The table is rebuilt rather than altered in place. The step creates
 * User_Temp with the new column name, copies every row across, drops User and renames User_Temp to
 * User, all inside one transaction on a connection opened from the user database path.
 */
using Common.Logging;
using SQLite;
using System;
using App.Core.Migrations.UserDbEncryptionMigrationStep;

namespace App.Core.Migrations
{
    /// <summary>
    /// IsPublicFolderSyncEnabl(e) changed to IsTeamFolderSyncEnabled due to refactoring 
    /// </summary>
    public class RenameIsPublicFolderSyncEnabledColumnMigrationStep : Services.IMigrationStep
    {
        private readonly ILogger _logger;
        private readonly IUserDbPathProvider _userDbPathProvider;

        public RenameIsPublicFolderSyncEnabledColumnMigrationStep(ILogger logger, IUserDbPathProvider userDbPathProvider)
        {
            _logger = logger;
            _userDbPathProvider = userDbPathProvider;
        }

        public Services.MigrationResult Execute()
        {
            try
            {
                // The using declaration disposes the connection when the try block ends, on
                // success or after an exception.
                using var userDb = new SQLiteConnection(_userDbPathProvider.FullDbPath, false);

                RenameIsPublicFolderSyncEnabledColumn(userDb);

                return Services.MigrationResult.Success;
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to execute migration step RenameIsPublicFolderSyncEnabledColumnMigrationStep", e);
                return Services.MigrationResult.Failed;
            }
        }

        private void RenameIsPublicFolderSyncEnabledColumn(SQLiteConnection connection)
        {
            // The four statements must run in this order and together: if any throws, for example
            // because User has no IsPublicFolderSyncEnabled column, the transaction rolls back,
            // the original User table stays intact and Execute reports Failed.
            connection.RunInTransaction(delegate
            {
                CreateTempTable(connection);
                CopyContentToTempTable(connection);
                DropUserTable(connection);
                RenameUserTable(connection);
            });

            _logger.Info("Executed migration step RenameIsPublicFolderSyncEnabledColumnMigrationStep");
        }
        #region old

        private static void CreateTempTable(SQLiteConnection connection)
        {
            // Column order here must match the SELECT in CopyContentToTempTable, since the insert
            // gives no column list; IsTeamFolderSyncEnabled sits where IsPublicFolderSyncEnabled
            // is selected.
            connection.Execute("CREATE TABLE User_Temp('Account' varchar, 'Alias' varchar, 'Description' varchar, 'Email' varchar, 'Home' varchar, 'HomeId' varchar, 'IsAdmin' integer, 'IsOwner' integer, 'RefreshToken' varchar, 'UserKeyPassword' varchar, 'IsSelectiveSyncActive' integer, " +
                "'HasBackupEnabled' integer, 'FenbeNixSkin' varchar, 'FenbeNixLanguage' varchar, 'AccessToken' varchar, 'SyncFolderPath' varchar, 'IsTeamFolderSyncEnabled' integer, 'HasWebDavFeature' integer, 'IsWebDavFeatureEnabled' integer, 'HasCryptEnabled' integer, " +
                "'Id' integer primary key autoincrement not null)");
        }

        private static void CopyContentToTempTable(SQLiteConnection connection)
        {
            // Copying Id explicitly keeps every user's existing key in the rebuilt table.
            connection.Execute("INSERT INTO User_Temp " +
                "SELECT Account, Alias, Description, Email, Home, HomeId, IsAdmin, IsOwner, RefreshToken, UserKeyPassword, IsSelectiveSyncActive, HasBackupEnabled, FenbeNixSkin, FenbeNixLanguage, AccessToken, SyncFolderPath, IsPublicFolderSyncEnabled, HasWebDavFeature, IsWebDavFeatureEnabled, HasCryptEnabled, Id FROM User");
        }

        private static void DropUserTable(SQLiteConnection connection)
        {
            connection.Execute("DROP TABLE User");
        }

        private static void RenameUserTable(SQLiteConnection connection)
        {
            connection.Execute("ALTER TABLE User_Temp RENAME TO User");
        }
    }
    #endregion old
}

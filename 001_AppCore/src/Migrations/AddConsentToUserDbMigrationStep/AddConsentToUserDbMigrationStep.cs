/*
 * Migration step that adds the integer columns SendUserStatistics and ShowMarketingMessages to the
 * User table of the user database. Execute opens a connection at the user database path and runs
 * both ALTER statements, built by the script creator, inside one transaction. Any exception is
 * logged as a warning and reported as MigrationResult.Failed rather than FailedCritical, so the
 * caller can tell this step's failure apart from the crypt-columns step.
 */
using App.Core.Migrations.Helper;
using App.Core.Migrations.UserDbEncryptionMigrationStep;
using App.Core.Services;
using Common.Logging;
using SQLite;

namespace App.Core.Migrations.AddConsentToUserDbMigrationStep
{
    public class AddConsentToUserDbMigrationStep : IMigrationStep
    {
        private readonly ILogger _logger;
        private readonly IUserDbPathProvider _userDbPathProvider;
        private readonly ISqliteScriptCreator _scriptCreator;

        public AddConsentToUserDbMigrationStep(ILogger logger, IUserDbPathProvider userDbPathProvider, ISqliteScriptCreator scriptor)
        {
            _logger = logger;
            _userDbPathProvider = userDbPathProvider;
            _scriptCreator = scriptor;
        }

        public MigrationResult Execute()
        {
            try
            {
                // The using declaration disposes the connection on both the success path and the
                // exception path.
                using var connection = new SQLiteConnection(_userDbPathProvider.FullDbPath, false);
                AddConsentDbColumns(connection);
                return MigrationResult.Success;
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to execute migration step AddConsentToUserDbMigrationStep", e);
                return MigrationResult.Failed;
            }
        }

        private void AddConsentDbColumns(SQLiteConnection connection)
        {
            // RunInTransaction rolls back and rethrows when the action throws. If the second
            // column fails, the first is not left behind on its own.
            connection.RunInTransaction(() => AddColumns(connection));

            _logger.Info("Executed migration step AddConsentToUserDbMigrationStep");
        }

        private void AddColumns(SQLiteConnection connection)
        {
            try
            {
                connection.Execute(_scriptCreator.AddColumnToTable("User", "SendUserStatistics", "integer"));
                connection.Execute(_scriptCreator.AddColumnToTable("User", "ShowMarketingMessages", "integer"));
            }
            catch
            {
                _logger.Info("Failed to add consent columns");
                // The rethrow is required: swallowing here would commit a partial transaction and
                // make Execute report Success.
                throw;
            }
        }
    }
}

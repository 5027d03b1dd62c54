/*
 * Migration step that adds the integer columns IsOwner and HasCryptEnabled to the User table with
 * plain ALTER TABLE statements. Execute opens a default connection at the user database path and
 * adds the columns one after another, with no surrounding transaction. Each helper logs its own
 * failure and rethrows, so Execute logs the exception and returns MigrationResult.FailedCritical.
 * SQLite rejects adding a column whose name already exists, so the step only succeeds on a table
 * that has neither column yet.
 */
using App.Core.Migrations.UserDbEncryptionMigrationStep;
using App.Core.Services;
using Common.Logging;
using SQLite.DatabaseAdapter;

namespace App.Core.Migrations.AddCryptColumnsToUserDbMigration
{
	public class AddCryptColumnsToUserDbMigrationStep : IMigrationStep
    {
        private readonly ILogger _logger;
        private readonly IUserDbPathProvider _userDbPathProvider;
        /// <summary>
        /// The factory is created here rather than injected, so this step always uses the
        /// SQLite-net connection type.
        /// </summary>
        private readonly IDatabaseConnectionFactory _databaseConnectionFactory = new SQLiteNetDatabaseConnectionFactory();

		public AddCryptColumnsToUserDbMigrationStep(ILogger logger, IUserDbPathProvider userDbPathProvider)
        {
            _logger = logger;
            _userDbPathProvider = userDbPathProvider;
        }

        public MigrationResult Execute()
        {
            try
            {
                using var connection = _databaseConnectionFactory.CreateDefaultConnection(_userDbPathProvider.FullDbPath);
                // Without a transaction, IsOwner stays in the table when the HasCryptEnabled
                // statement that follows it fails.
                AddIsOwnerColumn(connection);
                AddHasCryptEnabledColumn(connection);
                return MigrationResult.Success;
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to execute migration step AddCryptColumnsToUserDbMigrationStep", e);
                return MigrationResult.FailedCritical;
            }
        }
        private void AddIsOwnerColumn(IDatabaseConnection connection)
        {
            try
            {
                connection.Execute("ALTER TABLE User ADD IsOwner integer");
            }
            catch
            {
                _logger.Warn("Failed to add IsOwner column");
                // Rethrowing lets Execute turn the failure into FailedCritical; the log line only
                // records which column failed.
                throw;
            }
        }

        private void AddHasCryptEnabledColumn(IDatabaseConnection connection)
        {
            try
            {
                connection.Execute("ALTER TABLE User ADD HasCryptEnabled integer");
            }
            catch
            {
                _logger.Warn("Failed to add HasCryptEnabled column");
                throw;
            }
        }
    }
}

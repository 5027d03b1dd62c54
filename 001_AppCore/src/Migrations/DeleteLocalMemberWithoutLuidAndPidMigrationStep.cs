/*
 * Deletes LocalMember rows that have neither a Luid nor a Pid from every sync database the path
 * provider reports. Each database gets its own connection and its own try/catch, so a database
 * that fails is logged and skipped while the rest are still processed. Execute returns Failed only
 * when getting or enumerating the paths throws. Failures in single databases still end in Success.
 */
using System;
using App.Core.Migrations.Helper;
using App.Core.Services;
using Common.Logging;
using SQLite;

namespace App.Core.Migrations
{
    public class DeleteLocalMemberWithoutLuidAndPidMigrationStep : IMigrationStep
    {
        private readonly ILogger _logger;
        private readonly IRepositoryPathProvider _repositoryPathProvider;
        private readonly string _localAppDataFolderName;
        private const string MigrationName = nameof(DeleteLocalMemberWithoutLuidAndPidMigrationStep);

        public DeleteLocalMemberWithoutLuidAndPidMigrationStep(ILogger logger,
            IRepositoryPathProvider repositoryPathProvider, string localAppDataFolderName)
        {
            _logger = logger;
            _repositoryPathProvider = repositoryPathProvider;
            _localAppDataFolderName = localAppDataFolderName;
        }

        public MigrationResult Execute()
        {
            try
            {
                var dbPaths = _repositoryPathProvider.GetSyncDbPaths(_localAppDataFolderName);

                foreach (var path in dbPaths)
                {
                    try
                    {
                        // The using block closes the connection after the delete, also when the
                        // delete throws.
                        using (var conn = new SQLiteConnection(path, false))
                        {
                            DeleteLocalMemberWithoutPidAndLuid(conn);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The doubled braces leave a literal {0} placeholder in the message, which
                        // the logger fills with path, so the text ends in "for path" followed by
                        // the database that failed.
                        _logger.Warn($"Failed to execute migration step {MigrationName} for path {{0}}", path, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn($"Failed to execute migration {nameof(DeleteLocalMemberWithoutLuidAndPidMigrationStep)}",
                    ex);
                return MigrationResult.Failed;
            }

            return MigrationResult.Success;
        }

        private void DeleteLocalMemberWithoutPidAndLuid(SQLiteConnection conn)
        {
            // Delete all LocalMember without a luid or a pid
            // In theory this should not be a problem since we need luids/pids to upload files
            int numDeleted = conn.Execute("DELETE FROM LocalMember WHERE Luid IS NULL AND Pid IS NULL");

            _logger.Info(
                $"Migration {nameof(DeleteLocalMemberWithoutLuidAndPidMigrationStep)} executed. {numDeleted} LocalMember were deleted");
        }
    }
}

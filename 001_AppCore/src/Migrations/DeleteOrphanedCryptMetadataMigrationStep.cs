/*
 * Cleans orphaned crypt entries out of every sync database the path provider lists. Execute opens
 * one SQLite connection per database and passes it to DeleteOrphanedCryptMetadata. That method
 * selects the Pids of crypt LocalMember rows whose encrypted name ends in .0.k or .n and whose Id
 * no row uses as KeyId. It then deletes the LocalMember and CloudMember rows with those Pids in
 * one transaction and logs how many rows went.
 */
using System;
using Common.Logging;
using App.Core.Migrations.Helper;
using App.Core.Services;
using System.Linq;
using SQLite;

namespace App.Core.Migrations
{
    /// <summary>
    /// Removes orphaned crypt metadata from all sync databases:
    /// LocalMember entries with IsCrypt and a Pid whose encrypted name ends with .0.k or .n,
    /// but which have no LocalMember referencing them as key, and the CloudMember entries with the same Pid.
    /// </summary>
    public class DeleteOrphanedCryptMetadataMigrationStep : IMigrationStep
    {
        private readonly ILogger _logger;
        private readonly IRepositoryPathProvider _repositoryPathProvider;
        private readonly string _localAppDataFolderName;

        public DeleteOrphanedCryptMetadataMigrationStep(ILogger logger, IRepositoryPathProvider repositoryPathProvider, string localAppDataFolderName)
        {
            _logger = logger;
            _repositoryPathProvider = repositoryPathProvider;
            _localAppDataFolderName = localAppDataFolderName;
        }
        public MigrationResult Execute()
        {
            try
            {
                // Each database has its own try, so a failure there is only logged and Execute
                // still returns Success; Failed comes only from errors outside it, such as while
                // obtaining the path list.
                foreach (string syncDbPath in _repositoryPathProvider.GetSyncDbPaths(_localAppDataFolderName))
                {
                    try
                    {
                        using (SQLiteConnection conn = new SQLiteConnection(syncDbPath, false))
                        {
                            DeleteOrphanedCryptMetadata(conn, syncDbPath);
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Warn("Failed to delete orphaned crypt metadata for {0}", syncDbPath, e);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to execute DeleteInvalidLocalMember migration", e);
                return MigrationResult.Failed;
            }
            return MigrationResult.Success;
        }

        private void DeleteOrphanedCryptMetadata(SQLiteConnection conn, string syncDbPath)
        {
            // NOT EXISTS keeps a row only when its Id appears as no LocalMember's KeyId, so key
            // entries that are still referenced survive.
            string selectQuery = "SELECT Pid FROM LocalMember lm WHERE Pid IS NOT NULL AND IsCrypt" +
                " AND (EncryptedName LIKE \"%.0.k\" OR EncryptedName LIKE \"%.n\")" +
                " AND NOT EXISTS (SELECT Id FROM LocalMember where lm.Id = KeyId)";
            var pidLocalMembers = conn.Query<PidLocalMember>(selectQuery);
            // One placeholder per selected row, with values bound separately: Pids a and b give
            // the text ?,? and the array [a, b], which both DELETE statements reuse.
            string inQueryString = string.Join(",", pidLocalMembers.Select(m => "?"));
            object[] pidParameters = pidLocalMembers.Select(m => (object)m.Pid).ToArray();

            string deleteLocalMember = "DELETE FROM LocalMember WHERE Pid IN (" + inQueryString + ")";
            string deleteCloudMember = "DELETE FROM CloudMember WHERE Pid IN (" + inQueryString + ")";
            int affectedLocalRows = 0;
            int affectedCloudRows = 0;
            // Both deletes commit together, or both roll back if either statement throws.
            conn.RunInTransaction(delegate
            {
                affectedLocalRows = conn.Execute(deleteLocalMember, pidParameters);
                affectedCloudRows = conn.Execute(deleteCloudMember, pidParameters);
            });

            _logger.Info($"Migration {nameof(DeleteOrphanedCryptMetadataMigrationStep)} executed for {syncDbPath}." +
                $" {affectedLocalRows} LocalMember and {affectedCloudRows} CloudMember were deleted");
        }

        private class PidLocalMember
        {
            public string Pid { get; set; }
        }
    }
}

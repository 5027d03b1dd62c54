/*
 * Deletes every LocalMember row that has a Pid with no CloudMember holding the same Pid, together
 * with all its descendants, in each sync database. A failure on one database is logged and the
 * next path is tried. Failed is returned only when listing the paths throws.
 */
using System;
using Common.Logging;
using App.Core.Migrations.Helper;
using App.Core.Services;
using SQLite;

namespace App.Core.Migrations.DeleteInvalidLocalMemberMigrationStep;

public class DeleteLocalMembersWithPidButNoCloudMemberMigrationStep : IMigrationStep
{
    private readonly ILogger _logger;
    private readonly IRepositoryPathProvider _repositoryPathProvider;
    private readonly string _localAppDataFolderName;

    public DeleteLocalMembersWithPidButNoCloudMemberMigrationStep(ILogger logger, IRepositoryPathProvider repositoryPathProvider, string localAppDataFolderName)
    {
        _logger = logger;
        _repositoryPathProvider = repositoryPathProvider;
        _localAppDataFolderName = localAppDataFolderName;
    }

    public MigrationResult Execute()
    {
        try
        {
            foreach (string? syncDbPath in _repositoryPathProvider.GetSyncDbPaths(_localAppDataFolderName))
            {
                try
                {
                    using (var conn = new SQLiteConnection(syncDbPath, false))
                    {
                        DeleteInvalidLocalMemberIncludingChildren(conn);
                    }
                }
                catch (Exception e)
                {
                    _logger.Warn("Failed to delete LocalMembers with Pid but without CloudMember for path {0}", syncDbPath, e);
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

    private void DeleteInvalidLocalMemberIncludingChildren(SQLiteConnection conn)
    {
        // Rows with a null Pid never seed the deletion. Example: LocalMember Id 3 with Pid p7 and
        // no CloudMember p7 seeds 3. Id 8 with ParentId 3 is then added, then Id 12 with ParentId
        // 8, and all three are deleted.
        int affectedRows = conn.Execute(
            @"DELETE FROM LocalMember WHERE Id IN (WITH RECURSIVE Children(id, parentId) AS 
                (SELECT Id, ParentId FROM LocalMember as l1 WHERE Pid IS NOT NULL AND NOT EXISTS
                (SELECT Id FROM CloudMember as c WHERE l1.Pid = c.Pid)
                 UNION ALL SELECT l.Id, l.ParentId FROM LocalMember l, Children WHERE l.ParentId=Children.Id) SELECT Id FROM Children)"
        );

        _logger.Info($"Migration {nameof(DeleteInvalidLocalMemberIncludingChildren)} executed. {affectedRows} LocalMember were deleted");
    }
}

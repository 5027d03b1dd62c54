/*
 * Deletes duplicate LocalMember rows, together with all their descendants, from each sync.db under
 * the app's Data folder in LocalApplicationData. Execute lists the subfolders except migration
 * that hold a sync.db, opens each with the SQLite.NET connection factory and runs one recursive
 * delete. A failed delete is logged and the next folder is processed. A failure while listing
 * folders or opening a connection reaches the outer catch and returns Failed.
 */
using Common.Logging;
using App.Core.Services;
using SQLite.DatabaseAdapter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Core.Migrations.DeleteDuplicateEntriesMigrationStep;

public class DeleteDuplicateEntriesMigrationStep : IMigrationStep
{
    private readonly IDatabaseConnectionFactory _databaseConnectionFactory = new SQLiteNetDatabaseConnectionFactory();
    private readonly ILogger _logger;
    private readonly string _localAppDataFolderName;

    public DeleteDuplicateEntriesMigrationStep(ILogger logger, string localAppDataFolderName)
    {
        _logger = logger;
        _localAppDataFolderName = localAppDataFolderName;
    }

    public MigrationResult Execute()
    {
        try
        {
            foreach (var appDataFolder in GetSubfoldersWithSyncDbExceptMigration(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _localAppDataFolderName, "Data")))
            {
                // Opening the connection sits outside the inner try, so an error here ends the
                // whole step instead of skipping the folder.
                using (var conn = _databaseConnectionFactory.CreateDefaultConnection(Path.Combine(appDataFolder, "sync.db")))
                {
                    try
                    {
                        DeleteDuplicateEntries(conn);
                    }
                    catch (Exception ex)
                    {
                        _logger.Info("Failed to delete duplicate entries for path {0}", appDataFolder, ex);
                    }
                }
            }

            return MigrationResult.Success;
        }
        catch (Exception e)
        {
            _logger.Info("Failed to execute DeleteDuplicateEntries Migration", e);
            return MigrationResult.Failed;
        }
    }

    private void DeleteDuplicateEntries(IDatabaseConnection conn)
    {
        // A duplicate is a row with null Pid that shares Name and ParentId with a row whose Luid
        // is null. The null-Pid row's Id seeds the recursive CTE, which adds every row whose
        // ParentId is already collected. Example: Id 5 (Name x, ParentId 1, Pid null) and Id 9
        // (Name x, ParentId 1, Luid null) seed 5. A row with ParentId 5 joins the set, and Id 9 is
        // kept.
        int affectedRows = conn.Execute(
                @"DELETE FROM LocalMember WHERE Id In (SELECT Id FROM LocalMember WHERE Id In (
                                                          WITH RECURSIVE Children(id, parentId) AS (
                                                              SELECT Id, ParentId FROM LocalMember WHERE Id In
                                                                                                         (SELECT Id FROM LocalMember
                                                                                                         WHERE Id In
                                                                                                                (SELECT L1.Id FROM
                                                                                                                     (Select * FROM LocalMember where Pid is NULL) as L1 join
                                                                                                                     (Select * FROM LocalMember where Luid is NULL) L2 on L1.Name=L2.Name where L1.ParentId = L2.ParentId
                                                              )) UNION ALL SELECT l.Id, l.ParentId FROM LocalMember l, Children WHERE l.ParentId = Children.Id)
                                                          SELECT Id From Children))");

        _logger.Info($"Migration 5.7 to 6.0 executed. {affectedRows} rows affected");
    }

    private static IEnumerable<string> GetSubfoldersWithSyncDbExceptMigration(string folderPath)
    {
        var folderList = new List<string>();
        // GetDirectories returns full paths, so Path.Combine at 340 returns folder unchanged. Both
        // suffix checks assume backslash separators.
        var folders = Directory.GetDirectories(folderPath).Where(subDirectory => !subDirectory.EndsWith(@"\migration"));

        foreach (var folder in folders)
        {
            var folderToCheck = Path.Combine(folderPath, folder);

            if (Directory.GetFiles(folderToCheck).Any(f => f.EndsWith(@"\sync.db")))
            {
                folderList.Add(folderToCheck);
            }
        }

        return folderList;
    }
}

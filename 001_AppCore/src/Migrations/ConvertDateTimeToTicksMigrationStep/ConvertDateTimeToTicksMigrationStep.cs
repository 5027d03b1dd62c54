/*
 * Migrates ModificationTime and CreationTime in the LocalMember and CloudMember tables of every
 * sync database to bigint tick columns. For each path, Execute opens a connection and runs the
 * whole rebuild inside one transaction. The old columns are renamed to _Old, new bigint columns
 * are added under the original names and filled through a converter-built mapping. The tables are
 * then renamed to _Old, recreated without the _Old columns, refilled and dropped. A failure on one
 * database is logged and the next path is tried. Failed is returned only when listing the paths
 * throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Logging;
using App.Core.Migrations.Helper;
using App.Core.Services;
using SQLite;

namespace App.Core.Migrations.ConvertDateTimeToTicksMigrationStep;

public class ConvertDateTimeToTicksMigrationStep : IMigrationStep
{
    private readonly ILogger _logger;
    private readonly IRepositoryPathProvider _repositoryPathProvider;
    private readonly string _localAppDataName;
    private readonly IDateTimeConverter _dateTimeConverter;
    private readonly ISqliteScriptCreator _sqliteScriptCreator;

    public ConvertDateTimeToTicksMigrationStep(ILogger logger, IRepositoryPathProvider repositoryPathProvider, string localAppDataName, IDateTimeConverter dateTimeConverter, ISqliteScriptCreator sqliteScriptCreator)
    {
        _logger = logger;
        _repositoryPathProvider = repositoryPathProvider;
        _localAppDataName = localAppDataName;
        _dateTimeConverter = dateTimeConverter;
        _sqliteScriptCreator = sqliteScriptCreator;
    }

    /// <summary>
    /// Returns the paths as a non-generic IEnumerable, so the foreach in Execute casts each element
    /// back to string?.
    /// </summary>
    private IEnumerable GetPathsToSyncDb()
    {
        IEnumerable<string?> list = _repositoryPathProvider.GetSyncDbPaths(_localAppDataName);
        
        return list;
    }

    public MigrationResult Execute()
    {
        try
        {
            foreach (string? syncDbPath in GetPathsToSyncDb())
            {
                try
                {
                    using (var conn = new SQLiteConnection(syncDbPath, false))
                    {
                        ConvertDateTimeToTicks(conn);
                    }
                }
                catch (Exception e)
                {
                    // Because the steps run in one transaction, the failed database is left as it
                    // was before the step.
                    _logger.Warn(@"Failed to execute migration step ConvertDateTimeToTicksMigrationStep for syncPath " + syncDbPath, e);
                }
            }

            return MigrationResult.Success;
        }
        catch (Exception e)
        {
            _logger.Warn(@"Failed to execute migration step ConvertDateTimeToTicksMigrationStep", e);
            return MigrationResult.Failed;
        }
    }

    private void ConvertDateTimeToTicks(SQLiteConnection conn)
    {
        // If any of the seven statements throws, the transaction is rolled back and the exception
        // is rethrown to the per-path catch in Execute.
        conn.RunInTransaction(() =>
        {
            // Order matters here. The renames free the original names for the new bigint columns,
            // and the copy needs both the _Old and the new columns to exist.
            RenameColumn(conn);
            CreateNewColumn(conn);
            CopyDataIntoNewColumn(conn);

            // The rebuild is what removes the _Old columns: the fresh tables list only the current
            // columns, and the copy selects only those.
            RenameOldTable(conn);
            CreateTableToCopy(conn);
            CopyAllDataIntoNewTable(conn);
            DeleteOldTable(conn);
        });
    }

    private void RenameColumn(SQLiteConnection conn)
    {
        void RenameColumns(string table)
        {
            conn.Execute(_sqliteScriptCreator.RenameColumn(table, "ModificationTime", "ModificationTime_Old"));
            conn.Execute(_sqliteScriptCreator.RenameColumn(table, "CreationTime", "CreationTime_Old"));
        }

        RenameColumns("LocalMember");
        RenameColumns("CloudMember");
    }

    private void CreateNewColumn(SQLiteConnection conn)
    {
        void CreateColumns(string table)
        {
            conn.Execute(_sqliteScriptCreator.AddColumnToTable(table, "ModificationTime", "bigint"));
            conn.Execute(_sqliteScriptCreator.AddColumnToTable(table, "CreationTime", "bigint"));
        }

        CreateColumns("LocalMember");
        CreateColumns("CloudMember");
    }

    private void CopyDataIntoNewColumn(SQLiteConnection conn)
    {
        // A single converter is built once and reused for all four column copies.
        var convert = _dateTimeConverter.CreateDateTimeToTicksConverter();

        void CopyData(string table)
        {
            conn.Execute(_sqliteScriptCreator.CopyAndMapColumn(table: table, originColumn: "ModificationTime_Old", targetColumn: "ModificationTime", modifier: convert));
            conn.Execute(_sqliteScriptCreator.CopyAndMapColumn(table: table, originColumn: "CreationTime_Old", targetColumn: "CreationTime", modifier: convert));
        }

        CopyData("LocalMember");
        CopyData("CloudMember");
    }

    private void RenameOldTable(SQLiteConnection conn)
    {
        conn.Execute(_sqliteScriptCreator.RenameTable("LocalMember", "LocalMember_Old"));
        conn.Execute(_sqliteScriptCreator.RenameTable("CloudMember", "CloudMember_Old"));
    }

    private static void CreateTableToCopy(SQLiteConnection conn)
    {
        // Column order here must match the SELECT lists in CopyAllDataIntoNewTable, since INSERT
        // INTO ... SELECT without a column list maps values by position.
        conn.Execute(@"CREATE TABLE LocalMember('FileGuid' varchar, 'ParentId' integer, 'Attributes' integer, 'SubscriptionType' integer, 'Luid' varchar, 'DeletionPending' integer, 'IsCrypt' integer, 'EncryptedName' varchar, 'EncryptedBytes' blob, 'KeyId' integer, 'OverflowId' integer, 'Mhash' varchar, 'Nhash' varchar, 'Chash' varchar, 'Name' varchar, 'Size' integer, 'Type' varchar, 'ModificationTime' bigint, 'CreationTime' bigint, 'Readable' integer, 'Writable' integer, 'HasDirs' integer, 'Pid' varchar, 'Id' integer)");
        conn.Execute(@"CREATE TABLE CloudMember('ParentPid' varchar, 'PendingTransferState' integer, 'DeletionPending' integer, 'L2RRenameMovePending' integer, 'Mhash' varchar, 'Nhash' varchar, 'Chash' varchar, 'Name' varchar, 'Size' integer, 'Type' varchar, 'ModificationTime' bigint, 'CreationTime' bigint, 'Readable' integer, 'Writable' integer, 'HasDirs' integer, 'Pid' varchar, 'Id' integer)");
    }
        
    private static void CopyAllDataIntoNewTable(SQLiteConnection conn)
    {
        // ModificationTime and CreationTime here are the new bigint columns filled by
        // CopyDataIntoNewColumn; the _Old columns are left behind.
        conn.Execute(@"INSERT INTO LocalMember SELECT FileGuid, ParentId, Attributes, SubscriptionType, Luid, DeletionPending, IsCrypt, EncryptedName, EncryptedBytes, KeyId, OverflowId, Mhash, Nhash, Chash, Name, Size, Type, ModificationTime, CreationTime, Readable, Writable, HasDirs, Pid, Id FROM LocalMember_Old");
        conn.Execute(@"INSERT INTO CloudMember SELECT ParentPid, PendingTransferState, DeletionPending, L2RRenameMovePending, Mhash, Nhash, Chash, Name, Size, Type, ModificationTime, CreationTime, Readable, Writable, HasDirs, Pid, Id FROM CloudMember_Old");
    }
        
    private void DeleteOldTable(SQLiteConnection conn)
    {
        // The old tables are dropped only after their rows were copied within the same
        // transaction.
        conn.Execute(_sqliteScriptCreator.DeleteTable("LocalMember_Old"));
        conn.Execute(_sqliteScriptCreator.DeleteTable("CloudMember_Old"));
    }
}

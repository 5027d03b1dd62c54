/*
 * Replaces the text Type column of the LocalMember and CloudMember tables with an integer IsFolder
 * column, in every sync database the path provider returns. Each table is rebuilt rather than
 * altered in place. Its rows are copied into temporary backups, IsFolder is added there and filled
 * from Type, and the real tables are dropped and recreated with IsFolder where Type was. The rows
 * are then copied back and the backups dropped, all inside one transaction per database. If one
 * database fails, the error is logged and the loop moves on to the next.
 */
using System;
using App.Core.Migrations.Helper;
using App.Core.Services;
using Common.Logging;
using SQLite;

namespace App.Core.Migrations.SyncDbChangeTypeToIsFolderMigrationStep
{
    public class SyncDbChangeTypeToIsFolderMigrationStep : IMigrationStep
    {
        private readonly ILogger _logger;
        private readonly IRepositoryPathProvider _repositoryPathProvider;
        private readonly string _localAppDataFolderName;

        public SyncDbChangeTypeToIsFolderMigrationStep(ILogger logger, IRepositoryPathProvider repositoryPathProvider, string localAppDataFolderName)
        {
            _logger = logger;
            _repositoryPathProvider = repositoryPathProvider;
            _localAppDataFolderName = localAppDataFolderName;
        }

        public MigrationResult Execute()
        {
            try
            {
                // Only an exception outside the per-database try, such as one from getting the
                // path list, makes the step return Failed.
                foreach (var syncDbPath in _repositoryPathProvider.GetSyncDbPaths(_localAppDataFolderName))
                {
                    try
                    {
                        // Each database gets its own connection, which is disposed after use, so a
                        // failure stays inside the inner catch.
                        using (var connection = new SQLiteConnection(syncDbPath, false))
                        {
                            ChangeTypeToIsFolder(connection);
                            _logger.Info("Executed migration step ChangeTypeToIsFolder for " + syncDbPath);
                        }
                    }
                    catch (Exception e)
                    {
                        // A database that fails is only logged, and the step can still return
                        // Success afterwards.
                        _logger.Warn("Failed to change Type:String to IsFolder:bool for " + syncDbPath, e);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to execute ChangeTypeToIsFolder migration", e);

                return MigrationResult.Failed;
            }

            return MigrationResult.Success;
        }

        private void ChangeTypeToIsFolder(SQLiteConnection connection)
        {
            // RunInTransaction rolls back if any statement throws. A database that fails partway
            // therefore keeps its original LocalMember and CloudMember tables.
            connection.RunInTransaction(() =>
            {
                CreateTempTables(connection);
                CopyContentToTempTables(connection);
                AddColumnIsFolderToTemp(connection);
                MapTypeToNewColumn(connection);
                DropMemberTables(connection);
                CreateMemberTables(connection);
                CopyContentToMemberTables(connection);
                DropTempTables(connection);
            });
        }

        /// <summary>
        /// The backup schemas match the current tables column for column, including Type, which
        /// lets the plain SELECT * copies line up by position.
        /// </summary>
        private static void CreateTempTables(SQLiteConnection connection)
        {
            connection.Execute(
                "CREATE TEMPORARY TABLE LocalMember_Backup ('FileGuid' varchar, 'ParentId' integer, 'Attributes' integer, 'SubscriptionType' integer, 'Luid' varchar, 'DeletionPending' integer, 'IsCrypt' integer, 'EncryptedName' varchar, 'EncryptedBytes' blob, 'KeyId' integer, 'OverflowId' integer, 'Mhash' varchar, 'Nhash' varchar, 'Chash' varchar, 'Name' varchar, 'Size' integer, 'Type' varchar, 'ModificationTime' datetime, 'CreationTime' datetime, 'Readable' integer, 'Writable' integer, 'HasDirs' integer, 'Pid' varchar, 'Id' integer primary key autoincrement not null)");

            connection.Execute(
                "CREATE TEMPORARY TABLE CloudMember_Backup ('ParentPid' varchar, 'PendingTransferState' integer, 'DeletionPending' integer, 'L2RRenameMovePending' integer, 'Mhash' varchar, 'Nhash' varchar, 'Chash' varchar, 'Name' varchar, 'Size' integer, 'Type' varchar, 'ModificationTime' datetime, 'CreationTime' datetime, 'Readable' integer, 'Writable' integer, 'HasDirs' integer, 'Pid' varchar, 'Id' integer primary key autoincrement not null)");
        }

        private static void CopyContentToTempTables(SQLiteConnection connection)
        {
            // SELECT * depends on the live and backup tables having the same column count and
            // order.
            connection.Execute("INSERT INTO LocalMember_Backup SELECT * FROM LocalMember");
            connection.Execute("INSERT INTO CloudMember_Backup SELECT * FROM CloudMember");
        }
        
        /// <summary>
        /// IsFolder is appended as the last column and starts as NULL in every row.
        /// </summary>
        private void AddColumnIsFolderToTemp(SQLiteConnection connection)
        {
            const string stmt = "ALTER TABLE {0} ADD COLUMN 'IsFolder' integer";
            connection.Execute(string.Format(stmt, "LocalMember_Backup"));
            connection.Execute(string.Format(stmt, "CloudMember_Backup"));
        }

        /// <summary>
        /// For example, a row with Type 'file' gets IsFolder 0 and a row with 'dir' gets 1. Any
        /// other Type, including NULL, leaves IsFolder NULL.
        /// </summary>
        private void MapTypeToNewColumn(SQLiteConnection connection)
        {
            const string stmt = "UPDATE {0} SET IsFolder = {1} WHERE Type = '{2}'";
            connection.Execute(string.Format(stmt, "LocalMember_Backup", 0, "file"));
            connection.Execute(string.Format(stmt, "CloudMember_Backup", 0, "file"));
            connection.Execute(string.Format(stmt, "LocalMember_Backup", 1, "dir"));
            connection.Execute(string.Format(stmt, "CloudMember_Backup", 1, "dir"));
        }

        /// <summary>
        /// Dropping is only reached after the rows are saved in the backups within the same
        /// transaction.
        /// </summary>
        private static void DropMemberTables(SQLiteConnection connection)
        {
            connection.Execute("DROP TABLE LocalMember");
            connection.Execute("DROP TABLE CloudMember");
        }

        /// <summary>
        /// The new definitions match the old ones, except that IsFolder takes the position Type
        /// had.
        /// </summary>
        private static void CreateMemberTables(SQLiteConnection connection)
        {
            const string localMemberTableDefinition =
                "CREATE TABLE LocalMember ('FileGuid' varchar, 'ParentId' integer, 'Attributes' integer, 'SubscriptionType' integer, 'Luid' varchar, 'DeletionPending' integer, 'IsCrypt' integer, 'EncryptedName' varchar, 'EncryptedBytes' blob, 'KeyId' integer, 'OverflowId' integer, 'Mhash' varchar, 'Nhash' varchar, 'Chash' varchar, 'Name' varchar, 'Size' integer, 'IsFolder' integer, 'ModificationTime' datetime, 'CreationTime' datetime, 'Readable' integer, 'Writable' integer, 'HasDirs' integer, 'Pid' varchar, 'Id' integer primary key autoincrement not null)";
            const string cloudMemberTableDefinition =
                "CREATE TABLE CloudMember ('ParentPid' varchar, 'PendingTransferState' integer, 'DeletionPending' integer, 'L2RRenameMovePending' integer, 'Mhash' varchar, 'Nhash' varchar, 'Chash' varchar, 'Name' varchar, 'Size' integer, 'IsFolder' integer, 'ModificationTime' datetime, 'CreationTime' datetime, 'Readable' integer, 'Writable' integer, 'HasDirs' integer, 'Pid' varchar, 'Id' integer primary key autoincrement not null)";
            connection.Execute(localMemberTableDefinition);
            connection.Execute(cloudMemberTableDefinition);
        }

        /// <summary>
        /// The explicit column lists leave out Type and move IsFolder from the end of the backup to
        /// its new position. Copying Id keeps every row's identifier unchanged.
        /// </summary>
        private static void CopyContentToMemberTables(SQLiteConnection connection)
        {
            const string localMemberInsert = "INSERT INTO LocalMember " +
                                             "SELECT FileGuid, ParentId, Attributes, SubscriptionType, Luid, DeletionPending, IsCrypt, EncryptedName, EncryptedBytes, KeyId, OverflowId, Mhash, Nhash, Chash, Name, Size, IsFolder, ModificationTime, CreationTime, Readable, Writable, HasDirs, Pid, Id " +
                                             "FROM LocalMember_Backup";
            const string cloudMemberInsert = "INSERT INTO CloudMember " +
                                             "SELECT ParentPid, PendingTransferState, DeletionPending, L2RRenameMovePending, Mhash, Nhash, Chash, Name, Size, IsFolder, ModificationTime, CreationTime, Readable, Writable, HasDirs, Pid, Id " +
                                             "FROM CloudMember_Backup";
            connection.Execute(localMemberInsert);
            connection.Execute(cloudMemberInsert);
        }

        private static void DropTempTables(SQLiteConnection connection)
        {
            // The backups are removed once their rows are back in the rebuilt tables.
            connection.Execute("DROP TABLE LocalMember_Backup");
            connection.Execute("DROP TABLE CloudMember_Backup");
        }
    }
}

/*
 * Two migration steps run against real SQLite files in a new temporary folder for each test. The
 * first removes a User column that is not in the target layout and keeps the values of the other
 * columns. The second reads the accounts from user.db, finds each account's sync.db and
 * multifolder.db, and puts a drive letter in front of every LUID, taken from the sync folder or
 * from the multifolder root above the member. The second test replaces the static
 * IoCContainer.Container, so the class belongs to a shared collection.
 */
using System.Text;
using App.Core.Migrations.DeleteOldUserDbColumnsMigrationStep;
using App.Core.Migrations.PrefixLuidWithDriveLetterMigrationStep;
using App.Core.Migrations.UserDbEncryptionMigrationStep;
using App.Core.Services;
using Autofac;
using Common.DB.Encryption;
using Common.IoC;
using Common.Logging;
using Common.Services.AppService;
using Common.Services.HashEncryptionService;
using Pririnor.Tests.Common;
using SQLite;
using Xunit;
using User = Common.DB.Models.User;
using UserEncryption = App.Core.Migrations.PrefixLuidWithDriveLetterMigrationStep.UserEncryption;

namespace Pririnor.Tests.AppCore;

/// <summary>
/// xUnit runs tests in the same collection one after another, so no two of them set the static
/// container at the same time.
/// </summary>
[Collection("IoCContainer")]
public class MigrationStepTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("pririnor-migration-").FullName;

    /// <summary>
    /// The 1.2.0.0 to 1.3.0.0 step: a column outside the 1.3 layout goes, the kept ones keep their values.
    /// </summary>
    [Fact]
    public void Deleting_old_user_columns_drops_unknown_columns_and_keeps_the_rest()
    {
        var userDb = Path.Combine(_folder, "user.db");
        // The using blocks close the connection before the step opens the same file.
        using (var connection = new SQLiteConnection(userDb, false))
        {
            // OldColumn is the one column outside the kept layout. Row Id 7 checks that ids
            // survive the rebuild.
            connection.Execute("CREATE TABLE User(Account varchar, FenbeNixSkin varchar, OldColumn varchar, Id integer primary key autoincrement not null)");
            connection.Execute("INSERT INTO User(Account, FenbeNixSkin, OldColumn, Id) VALUES (?, ?, ?, 7)", "acc", "dark", "gone");
        }

        // The step learns the database path only from IUserDbPathProvider.FullDbPath.
        var result = new DeleteOldUserDbColumnsMigrationStep(Fake.Of<ILogger>(), Fake.Of<IUserDbPathProvider>(new Dictionary<string, object> { ["FullDbPath"] = userDb })).Execute();

        Assert.Equal(MigrationResult.Success, result);
        using (var connection = new SQLiteConnection(userDb, false))
        {
            Assert.DoesNotContain(connection.GetTableInfo("User"), column => column.Name == "OldColumn");
            // The kept skin column still holds "dark" for the row with the same Account and Id 7.
            Assert.Equal("dark", connection.ExecuteScalar<string>("SELECT FenbeNixSkin FROM User WHERE Account = 'acc' AND Id = 7"));
        }
    }

    /// <summary>
    /// The 2.3.0.0 to 2.4.0.0 step: members below a multifolder root take that folder's drive, the
    /// others the sync folder's; empty and already prefixed LUIDs stay as they are.
    /// </summary>
    [Fact]
    public void Prefixing_luids_uses_the_drive_of_the_sync_folder_or_of_the_multifolder()
    {
        var builder = new ContainerBuilder();
        builder.RegisterInstance(Fake.Of<ILogger>());
        // Replaces the process-wide container with one that holds only a fake ILogger.
        IoCContainer.Container = builder.Build();
        Directory.CreateDirectory(Path.Combine(_folder, "acc"));
        using (var connection = new SQLiteConnection(Path.Combine(_folder, "user.db"), false))
        {
            connection.CreateTable<User>();
            // Account is stored as Base64 of "acc". Decrypt is faked to return its bytes
            // unchanged, so the account decodes to "acc", the folder made above, and its sync
            // folder is on drive D.
            connection.Insert(new User { Account = Convert.ToBase64String(Encoding.UTF8.GetBytes("acc")), SyncFolderPath = @"D:\Sync" });
        }
        using (var connection = new SQLiteConnection(Path.Combine(_folder, "acc", "multifolder.db"), false))
        {
            connection.Execute("CREATE TABLE Multifolder(LocalMemberLuid varchar primary key, LocalPath varchar, RemoteName varchar, AddedDate bigint)");
            // C3 is a multifolder root on E:\Photos.
            connection.Execute("INSERT INTO Multifolder(LocalMemberLuid, LocalPath) VALUES ('C3', ?)", @"E:\Photos");
        }
        using (var connection = new SQLiteConnection(Path.Combine(_folder, "acc", "sync.db"), false))
        {
            connection.Execute("CREATE TABLE LocalMember(Luid varchar, ParentId integer, Id integer primary key)");
            // Tree: A1 is a root with B2, a null LUID and the already prefixed F-E5 below it. C3
            // is a root with D4 below it.
            connection.Execute("INSERT INTO LocalMember(Id, ParentId, Luid) VALUES (1, NULL, 'A1'), (2, 1, 'B2'), (3, NULL, 'C3'), (4, 3, 'D4'), (5, 1, NULL), (6, 1, 'F-E5')");
        }
        // The step finds user.db and the per-account folders in this repositories folder.
        var appService = Fake.Of<IAppService>(new Dictionary<string, object> { ["LocalApplicationDataRepositoriesFolderPath"] = _folder });
        var encryption = new UserEncryption(Fake.Of<IHashEncryptionService>(new Dictionary<string, object> { ["Decrypt"] = (Func<byte[], byte[]>)(bytes => bytes) }), new Base64UserEncryptionEncoding());

        var result = new PrefixLuidWithDriveLetterMigrationStep(appService, encryption).Execute();

        Assert.Equal(MigrationResult.Success, result);
        using (var connection = new SQLiteConnection(Path.Combine(_folder, "acc", "sync.db"), false))
        {
            // A1 and B2 get D from D:\Sync, while C3 and D4 get E from the multifolder path. The
            // null LUID stays null, and F-E5 keeps its prefix even though its parent is on D.
            Assert.Equal(new[] { "D-A1", "D-B2", "E-C3", "E-D4", null, "F-E5" }, connection.QueryScalars<string>("SELECT Luid FROM LocalMember ORDER BY Id"));
        }
        using (var connection = new SQLiteConnection(Path.Combine(_folder, "acc", "multifolder.db"), false))
        {
            // The multifolder row gets the same prefix, so it still matches its LocalMember LUID.
            Assert.Equal("E-C3", connection.ExecuteScalar<string>("SELECT LocalMemberLuid FROM Multifolder"));
        }
    }
}

/*
 * Copies the existing network drive mappings into rows of a separate WebDav database. Execute
 * first creates the WebDavConfig table there, then opens the user database and walks each net
 * drive reported by the wrapper. For each drive it looks up the user by alias, checks whether a
 * password is stored for that alias, builds a config and inserts it. A failure on one drive is
 * logged and that drive is skipped. Only a failure outside the loop, such as creating the table,
 * opening the user database or listing the drives, returns Failed.
 */
using JetBrains.Annotations;
using System;
using Common.Logging;
using Common.WebDav;
using App.Core.Migrations.Helper;
using App.Core.Migrations.UserDbEncryptionMigrationStep;
using App.Core.Services;
using Core.Properties;
using SQLite;

namespace App.Core.Migrations.AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep;

public class AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep : IMigrationStep
{
    private readonly ILogger _logger;
    private readonly IUserDbPathProvider _userDbPathProvider;
    private readonly IRepositoryPathProvider _repositoryPathProvider;
    private readonly IWNetWrapperCopy _wNetWrapperCopy;
    private readonly IPasswordRepoCopy _passwordRepoCopy;
    private readonly IUserEncryptionCopy _userEncryptionCopy;
    private readonly string _appName;

    public AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep(ILogger logger, IUserDbPathProvider userDbPathProvider, IRepositoryPathProvider repositoryPathProvider, IPasswordRepoCopy passwordRepoCopy, IWNetWrapperCopy wNetWrapperCopy, IUserEncryptionCopy userEncryptionCopy, string appName)
    {
        _logger = logger;
        _userDbPathProvider = userDbPathProvider;
        _repositoryPathProvider = repositoryPathProvider;
        _passwordRepoCopy = passwordRepoCopy;
        _wNetWrapperCopy = wNetWrapperCopy;
        _userEncryptionCopy = userEncryptionCopy;
        _appName = appName;
    }

    public MigrationResult Execute()
    {
        try
        {
            // The table must exist before the loop, because each insert in InsertWebDavConfig
            // writes to it.
            InitializeWebDavDb();

            using (var connection = new SQLiteConnection(_userDbPathProvider.FullDbPath, false))
            {
                foreach (var netDrive in _wNetWrapperCopy.GetExistingNetDrives())
                {
                    try
                    {
                        var user = GetUserByAlias(connection, netDrive.Alias);

                        // A drive is skipped without logging when the lookup yields null.
                        if (user == null)
                        {
                            continue;
                        }

                        var passwordSaved = IsPasswordSaved(netDrive.Alias);
                        var newConfig = CreateWebDavConfig(user, netDrive, passwordSaved);

                        // The insert opens its own connection to the WebDav database. The user
                        // database connection stays open for the whole loop.
                        InsertWebDavConfig(newConfig);
                        _logger.Info("Migrated net drive for " + netDrive.Alias);
                    }
                    catch (Exception e)
                    {
                        _logger.Warn("Failed to execute migration step for net drive " + netDrive.Alias, e);
                    }
                }

                return MigrationResult.Success;
            }
        }
        catch (Exception e)
        {
            _logger.Warn(@"Failed to execute migration step AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep", e);
            return MigrationResult.Failed;
        }
    }

    private void InitializeWebDavDb()
    {
        using (var webDavConnection = new SQLiteConnection(_repositoryPathProvider.GetWebDavDbPath(_appName), false))
        {
            // Creates the table named after WebDavConfig if it is absent, so that later inserts
            // have a target.
            webDavConnection.CreateTable<WebDavConfig>();
        }
    }
    
    private void InsertWebDavConfig(WebDavConfig newConfig)
    {
        using (var webDavConnection = new SQLiteConnection(_repositoryPathProvider.GetWebDavDbPath(_appName), false))
        {
            webDavConnection.Insert(newConfig);
        }
    }

    /// <summary>
    /// Account and Alias come from the decrypted user row, not from the drive. Only the drive
    /// letter is taken from the drive, converted to a string.
    /// </summary>
    private static WebDavConfig CreateWebDavConfig(User user, WebDavConnection netDrive, bool savePassword) =>
        new()
        {
            Account = user.Account,
            Alias = user.Alias,
            DriveLetter = netDrive.DriveLetter.ToString(),
            SavePassword = savePassword
        };

    /// <summary>
    /// Returns false both when no credential exists for the alias and when the credential's
    /// password is null.
    /// </summary>
    private bool IsPasswordSaved(string alias) =>
        _passwordRepoCopy.GetWebDavCredential(alias)?.Password != null;

    private User GetUserByAlias(SQLiteConnection connection, string alias)
    {
        // The stored Alias column holds encrypted values, so the lookup encrypts the plain alias
        // and compares ciphertexts. A match depends on the same alias always encrypting to the
        // same value.
        var encryptedAlias = _userEncryptionCopy.EncryptValue(alias);
        var user = connection.Table<User>().FirstOrDefault(u => u.Alias == encryptedAlias);
        
        return _userEncryptionCopy.DecryptUser(user);
    }

    /// <summary>
    /// Row shape of the WebDav database table. Id is an auto-incremented primary key, so every
    /// insert adds a new row.
    /// </summary>
    private class WebDavConfig
    {
        [AutoIncrement]
        [PrimaryKey]
        [UsedImplicitly]
        public long Id { get; set; }

        public string DriveLetter { get; set; }
        public string Account { get; set; }
        public string Alias { get; set; }
        public bool SavePassword { get; set; }
    }
}

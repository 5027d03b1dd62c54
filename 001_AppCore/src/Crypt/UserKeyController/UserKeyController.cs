/*
 * Manages the user's key file and its password across disk, the database user record, the
 * in-memory key manager and the sync process. Generate, Import and ChangePassword each produce key
 * bytes and write them to the standard key file path. They also store the password on the current
 * database user, update the key manager and then ask the sync process to reload key data. Generate
 * and ChangePassword write a backup copy into a chosen directory first. DeleteUserKey undoes this
 * by removing the file and clearing the stored password.
 */
using System;
using Common.Adapter;
using Common.UserManagement;
using Core.Crypt;
using Crypt;
using App.Core.Crypt.UserKeyFixer;
using App.Core.IPC;
using App.Core.Services;
namespace App.Core.Crypt.UserKeyController;

public class UserKeyController : IUserKeyController
{
    private readonly IUserKeyPathProvider _userKeyPathProvider;
    private readonly IUserKeyImporter _userKeyImporter;
    private readonly IUserKeyGenerator _userKeyGenerator;
    private readonly IUserKeyExporter _userKeyExporter;
    private readonly IUserCache _userCache;
    private readonly IUserFromDatabaseService _userFromDatabaseService;
    private readonly IFile _file;
    private readonly IDirectory _directory;
    private readonly IUserKeyFixer _userKeyFixer;
    private readonly IUserKeyManager _userKeyManager;
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;

    public UserKeyController(IUserKeyPathProvider userKeyPathProvider, IUserKeyImporter userKeyImporter,
        IUserKeyGenerator userKeyGenerator, IUserKeyExporter userKeyExporter,
        IUserCache userCache, IUserFromDatabaseService userFromDatabaseService,
        IFile file, IDirectory directory, IUserKeyFixer userKeyFixer, IUserKeyManager userKeyManager,
        IAppToSyncCommunicator appToSyncCommunicator)
    {
        _userKeyPathProvider = userKeyPathProvider;
        _userKeyImporter = userKeyImporter;
        _userKeyGenerator = userKeyGenerator;
        _userKeyExporter = userKeyExporter;
        _userCache = userCache;
        _userFromDatabaseService = userFromDatabaseService;
        _file = file;
        _directory = directory;
        _userKeyFixer = userKeyFixer;
        _userKeyManager = userKeyManager;
        _appToSyncCommunicator = appToSyncCommunicator;
    }

    public void Generate(string backupDirectory, string password)
    {
        var userKey = _userKeyGenerator.Generate();
        // The key is exported encrypted with the password, and the same bytes go to both the
        // backup and the main key file.
        var userKeyBytes = _userKeyExporter.Export(userKey, password);
        WriteKeyFileToDirectory(userKeyBytes, backupDirectory);
        WriteKeyFile(userKeyBytes);
        // The database and memory are updated only after both writes, and the sync process reloads
        // last so it sees the new file and password.
        UpdateUserKeyData(userKey, userKeyBytes, password);
    }

    public void Import(string keyFilePath, string password)
    {
        var userKeyBytes = _file.ReadAllBytes(keyFilePath);
        UserKey importedUserKey;

        try
        {
            importedUserKey = _userKeyImporter.ImportKeyPair(userKeyBytes, password);
        }
        catch (CryptException e) when (e.CryptErrorCode == CryptCode.HDCRYPT_E_BAD_KEY_FILE_FORMAT)
        {
            userKeyBytes = _userKeyFixer.GetFixedUserKeyBytes(userKeyBytes);
            importedUserKey = _userKeyImporter.ImportKeyPair(userKeyBytes, password);
        }

        // When the retry was needed, the repaired bytes, not the ones read, are written, so the
        // stored key file is the version that imported.
        WriteKeyFile(userKeyBytes);
        UpdateUserKeyData(importedUserKey, userKeyBytes, password);
    }

    public void ChangePassword(string backupDirectory, string oldPassword, string newPassword)
    {
        var filePath = _userKeyPathProvider.FilePath;
        var keyPairBytes = _file.ReadAllBytes(filePath);

        // If this throws, nothing has been written yet.
        var userKey = _userKeyImporter.ImportKeyPair(keyPairBytes, oldPassword);
        var reEncryptedKeyBytes = _userKeyExporter.Export(userKey, newPassword);
        // As in Generate, the backup copy goes first, so a failing backup directory leaves the key
        // file and the stored password as they were.
        WriteKeyFileToDirectory(reEncryptedKeyBytes, backupDirectory);
        WriteKeyFile(reEncryptedKeyBytes);

        var userInDatabase = _userCache.GetCurrentUser();
        userInDatabase.UserKeyPassword = newPassword;
        _userFromDatabaseService.UpdateDbUser(userInDatabase);

        // Only the file bytes change in memory; the same key pair is exported again under the new
        // password, so UserKey is left as loaded.
        _userKeyManager.UserKeyFileBytes = reEncryptedKeyBytes;
        _appToSyncCommunicator.ReloadUserKeyData();
    }

    private void UpdateUserKeyData(UserKey userKey, byte[] keyBytes, string password)
    {
        var userInDatabase = _userCache.GetCurrentUser();
        userInDatabase.UserKeyPassword = password;
        _userFromDatabaseService.UpdateDbUser(userInDatabase);

        _userKeyManager.UserKey = userKey;
        _userKeyManager.UserKeyFileBytes = keyBytes;
        _appToSyncCommunicator.ReloadUserKeyData();
    }

    private void WriteKeyFile(byte[] keyPairBytes)
    {
        _file.WriteAllBytes(_userKeyPathProvider.FilePath, keyPairBytes);
    }

    private void WriteKeyFileTo(byte[] keyPairBytes, string filePath)
    {
        _file.WriteAllBytes(filePath, keyPairBytes);
    }

    private void WriteKeyFileToDirectory(byte[] keyPairBytes, string directoryPath)
    {
        // The directory is created first so the write does not fail on a missing folder.
        _directory.CreateDirectory(directoryPath);
        WriteKeyFileTo(keyPairBytes, _userKeyPathProvider.FilePathIn(directoryPath));
    }

    public void CopyKeyFileIntoDirectory(string directoryPath)
    {
        _file.Copy(_userKeyPathProvider.FilePath, _userKeyPathProvider.FilePathIn(directoryPath), true);
    }
    
    private void UpdateUserKeyPassword(string userKeyPassword)
    {
        var userInDatabase = _userCache.GetCurrentUser();
        userInDatabase.UserKeyPassword = userKeyPassword;
        _userFromDatabaseService.UpdateDbUser(userInDatabase);
    }

    private void UnsetUserKeyPassword()
    {
        // A null password marks the user as having no key password.
        UpdateUserKeyPassword(null);
    }

    private void DeleteUserKeyFile()
    {
        _file.Delete(_userKeyPathProvider.FilePath);
    }

    public void DeleteUserKey()
    {
        // Failures of the file delete or the database update are wrapped in
        // UserKeyDeletionFailedException; if the file delete fails, the password stays stored.
        try
        {
            DeleteUserKeyFile();
            UnsetUserKeyPassword();
        }
        catch (Exception ex)
        {
            throw new UserKeyDeletionFailedException(ex);
        }

        // Memory and the sync process are touched only after both persistent steps have succeeded.
        _userKeyManager.UnsetUserKeyInMemory();
        _appToSyncCommunicator.ReloadUserKeyData();
    }
}

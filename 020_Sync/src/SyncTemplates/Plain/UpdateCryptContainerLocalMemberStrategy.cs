/*
 * Renames a local crypt container. When the container has a KeyId, a new randomized file name and
 * a new encrypted key blob are created, and the store renames the container as a conflict; without
 * a key, only the in-memory member is renamed and updated. Both paths then rewrite the container's
 * ini file at ContainerPath with the new encrypted name. Requests to delete metadata for an L2R
 * create are not served here and only log an error.
 */
using Common.DB.Models;
using Common.Logging;
using Core.Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain;

public class UpdateCryptContainerLocalMemberStrategy : IUpdateLocalMemberStrategy
{
    readonly IContainerEncryptor _containerEncryptor;
    readonly IContentKeyDecryptorService _contentKeyDecryptorService;
    readonly ILogger _logger;
    readonly ILocalContainerIni _localContainerIni;
    readonly IMemberHashesInvalidator _memberHashesInvalidator;
    readonly ISyncDataStore _syncDataStore;

    /// <summary>
    /// Must be set before Rename is called, because both rename paths write the ini file at this
    /// path.
    /// </summary>
    public string ContainerPath { get; set; }

    public UpdateCryptContainerLocalMemberStrategy(
        IMemberHashesInvalidator memberHashesInvalidator,
        IContentKeyDecryptorService contentKeyDecryptorService,
        IContainerEncryptor containerEncryptor,
        ILogger logger,
        ILocalContainerIni localContainerIni,
        ISyncDataStore syncDataStore
    )
    {
        _memberHashesInvalidator = memberHashesInvalidator;
        _contentKeyDecryptorService = contentKeyDecryptorService;
        _containerEncryptor = containerEncryptor;
        _logger = logger;
        _localContainerIni = localContainerIni;
        _syncDataStore = syncDataStore;
    }

    public void Rename(LocalMember container, string newName)
    {
        if (container.KeyId != null)
        {
            RenameContainerWithKey(container, newName);
        }
        else
        {
            RenameContainerWithoutKey(container, newName);
        }
    }

    public void DeleteMetadataToTriggerL2RCreation(LocalMember member)
    {
        // Breaks into an attached debugger, then logs; no metadata is deleted.
        Common.Debugging.Debugging.BreakIfIsAttached();

        _logger.Error("This method should not have been called!");
    }

    void RenameContainerWithKey(LocalMember container, string newName)
    {
        // The decrypted key and the plain new name are encrypted together with the new random file
        // name into the bytes stored for the container.
        var parentKey = _contentKeyDecryptorService.DecryptMemberKeyRecursively(container);

        var newFileName = _containerEncryptor.GetRandomizedName();

        var newFileBytes = _containerEncryptor.EncryptContainerKey(parentKey, newName, newFileName);

        // The store receives the id, new file name, plain name and key bytes; the member object
        // passed in is not changed on this path.
        _syncDataStore.RenameCryptContainerToConflict(container.Id, newFileName, newName, newFileBytes);

        _localContainerIni.ResetAndSave(ContainerPath, newFileName);
    }

    void RenameContainerWithoutKey(LocalMember container, string newName)
    {
        // A fresh random encrypted name is set even though no key exists, and the same value is
        // written to the ini below.
        container.EncryptedName = _containerEncryptor.GetRandomizedName();
        container.Name = newName;
        _memberHashesInvalidator.Renamed(container);
        _syncDataStore.Update(container);

        // Runs after the store update, so the ini is written only if Update returned without
        // throwing.
        _localContainerIni.ResetAndSave(ContainerPath, container.EncryptedName);
    }
}

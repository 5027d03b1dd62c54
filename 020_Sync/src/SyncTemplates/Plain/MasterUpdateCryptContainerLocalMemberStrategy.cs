using Common.DB.Models;
using Core.Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain;

/// <summary>
/// Renames a crypt container in the main store only. It gets a new random encrypted name, its key
/// is encrypted again for the new names, and the container ini at ContainerPath is rewritten to
/// match.
/// </summary>
public class MasterUpdateCryptContainerLocalMemberStrategy(IMasterContentKeyDecryptorService masterContentKeyDecryptorService,
    IContainerEncryptor containerEncryptor, ILocalContainerIni localContainerIni, IMemberHashesInvalidator memberHashesInvalidator,
    ISyncDataStore syncDataStore) : IMasterUpdateLocalMemberStrategy
{
    /// <summary>
    /// Must be set before Rename, which saves the container ini to this path.
    /// </summary>
    public string ContainerPath { get; set; }

    public void Rename(LocalMember folder, string newName)
    {
        var newRandomName = containerEncryptor.GetRandomizedName();
        if (folder.KeyId != null)
        {
            var containerKey = masterContentKeyDecryptorService.DecryptMemberKeyRecursively(folder);
            var key = syncDataStore.FindLocalById(folder.KeyId.Value);
            key.EncryptedBytes = containerEncryptor.EncryptContainerKey(containerKey, newName, newRandomName);
            folder.Name = newName;
            folder.EncryptedName = newRandomName;
            memberHashesInvalidator.Renamed(folder);
            syncDataStore.Update(folder, key, null);
        }
        else
        {
            folder.Name = newName;
            folder.EncryptedName = newRandomName;
            memberHashesInvalidator.Renamed(folder);
            syncDataStore.Update(folder);
        }

        localContainerIni.ResetAndSave(ContainerPath, newRandomName);
    }
}

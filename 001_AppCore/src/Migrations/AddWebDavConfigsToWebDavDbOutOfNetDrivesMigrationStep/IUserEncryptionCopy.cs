/*
 * Encrypts a single string and returns a User for a given User.
 */
namespace App.Core.Migrations.AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep
{
    public interface IUserEncryptionCopy
    {
        string EncryptValue(string value);
        User DecryptUser(User user);
    }
}

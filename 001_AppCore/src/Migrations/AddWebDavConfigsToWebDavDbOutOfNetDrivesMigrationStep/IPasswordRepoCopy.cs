/*
 * Looks up a CredentialCopy, a type nested in PasswordRepoCopy, by user name.
 */
namespace App.Core.Migrations.AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep
{
    public interface IPasswordRepoCopy
    {
        PasswordRepoCopy.CredentialCopy GetWebDavCredential(string userName);
    }
}

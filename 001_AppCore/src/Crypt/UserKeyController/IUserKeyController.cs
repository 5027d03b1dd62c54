/*
 * Manages the user key: generating, importing, changing its password, copying its key file
 * elsewhere and deleting it.
 */
namespace App.Core.Crypt.UserKeyController
{
    public interface IUserKeyController
    {      
        void Generate(string backupDirectory, string password);

        void Import(string keyFilePath, string password);

        void ChangePassword(string backupDirectory, string oldPassword, string newPassword);

        void CopyKeyFileIntoDirectory(string directoryPath);

        void DeleteUserKey();
    }
}

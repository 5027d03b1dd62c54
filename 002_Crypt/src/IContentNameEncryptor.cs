/*
 * Contract that encrypts file and directory names under the parent directory's key. Decryption
 * takes the encrypted name plus overflow bytes.
 */
namespace Crypt
{
    public interface IContentNameEncryptor
    {
        IDirName EncryptDirName(string plainName, ContentKey parentDirectoryKey);
        string DecryptFileOrDirName(string encryptedName, byte[] overflowBytes, ContentKey parentDirectoryKey);
        IFileName EncryptFileName(string plainName, ContentKey parentDirectoryKey);
    }
}

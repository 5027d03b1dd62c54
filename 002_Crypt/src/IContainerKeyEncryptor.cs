/*
 * Contract that encrypts a container key under a user key and decrypts it using the random name.
 */
namespace Crypt
{
    public interface IContainerKeyEncryptor
    {
        byte[] Encrypt(UserKey userKey, ContentKey containerKey, string plainName, string randName);

        ContainerKeyDecryptionResult Decrypt(UserKey userKey, byte[] encryptedContainerKeyBytes, string randName);
    }
}

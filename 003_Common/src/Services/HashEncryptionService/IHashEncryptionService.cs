/*
 * Encrypts and decrypts whole byte arrays in a single call.
 */
namespace Common.Services.HashEncryptionService
{
    public interface IHashEncryptionService
    {
        byte[] Encrypt(byte[] dataToEncrypt);
        byte[] Decrypt(byte[] dataToDecrypt);
    }
}

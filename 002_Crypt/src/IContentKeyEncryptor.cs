/*
 * Contract that encrypts a content key under a parent key, and decrypts it, using the content's
 * plain name.
 */
namespace Crypt
{
    public interface IContentKeyEncryptor
    {
        byte[] Encrypt(ContentKey key, ContentKey parentKey, string contentNamePlain);
        ContentKey Decrypt(byte[] ecnryptedKeyBytes, ContentKey parentKey, string contentNamePlain);
    }
}

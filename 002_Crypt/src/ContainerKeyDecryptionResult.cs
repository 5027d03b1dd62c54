/*
 * Bundles a decrypted container key with its recovered name and source bytes.
 */
namespace Crypt;

public class ContainerKeyDecryptionResult
{
    public ContentKey Key { get; set; }
    public string Name { get; set; }
    public byte[] EncryptedKeyBytes { get; set; }
}

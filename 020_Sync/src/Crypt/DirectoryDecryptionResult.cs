/*
 * Plain data holder for a directory's encrypted key bytes, its name, and the key and overflow file
 * API paths.
 */
namespace Sync.Crypt
{
    public class DirectoryDecryptionResult
    {
        public byte[] EncryptedKeyBytes { get; set; }

        public string Name { get; set; }

        public string KeyFileApiPath { get; set; }

        public string OverflowFileApiPath { get; set; }
    }
}

/*
 * Holds an encrypted key blob in native hdcrypt_key_file form.
 */
using static Crypt.Constants;
using Crypt.Structs;

namespace Crypt;

public class ContentKeyEncrypted
{
    public hdcrypt_key_file Instance { get; }

    public ContentKeyEncrypted(hdcrypt_key_file keyFile)
    {
        Instance = keyFile;
    }

    /// <summary>
    /// Copies the blob into a fresh 559-byte buffer and records its real length in size. A blob
    /// longer than 559 bytes makes BlockCopy throw.
    /// </summary>
    public ContentKeyEncrypted(byte[] keyFile)
    {
        Instance = new hdcrypt_key_file
        {
            size = (uint)keyFile.Length,
            data = new byte[HDCRYPT_MAX_FILE_DIR_KEY_SIZE]
        };
        Buffer.BlockCopy(keyFile, 0,
            Instance.data, 0, keyFile.Length);
    }
}

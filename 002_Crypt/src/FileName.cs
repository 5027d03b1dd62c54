/*
 * Read-only view over a native encrypted file-name struct, captured from the primary constructor
 * parameter.
 */
using Crypt.Structs;

namespace Crypt;

public class FileName(hdcrypt_file_name fileName) : IFileName
{
    hdcrypt_file_name Instance { get; } = fileName;

    public string EncryptedFileName => Instance.data_file_name;
    public string KeyFileName => Instance.key_file_name;
    public string OverflowFileName => Instance.overflow_file_name;
    public byte[] OverflowData => Instance.overflow_data;
}

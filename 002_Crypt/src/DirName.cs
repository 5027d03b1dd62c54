/*
 * Exposes the fields of a native encrypted directory-name struct: the encrypted directory name,
 * its key-file name, its overflow-file name and its overflow data.
 */
using Crypt.Structs;

namespace Crypt;

public class DirName : IDirName
{
    hdcrypt_dir_name Instance { get; }

    public DirName(hdcrypt_dir_name dirName)
    {
        Instance = dirName;
    }

    public string DirectoryName => Instance.directory_name;
    public string KeyFileName => Instance.key_file_name;
    public string OverflowFileName => Instance.overflow_file_name;
    public byte[] OverflowData => Instance.overflow_data;
}

/*
 * Encrypts plain file and directory names under a parent directory key and decrypts them back.
 * Encryption returns wrapper objects carrying the native struct's encrypted name, key-file name,
 * overflow-file name and overflow data. Decryption takes the encrypted name plus overflow bytes
 * and yields the plain name. All three calls pass names as UTF-8 and throw CryptException on
 * failure.
 */
using System.Runtime.InteropServices;
using System.Text;
using static Crypt.Constants;
using Crypt.Structs;

namespace Crypt;

public class ContentNameEncryptor : IContentNameEncryptor
{
    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_dec_name(
        [In] ref hdcrypt_key decryption_key,
        [In, MarshalAs(UnmanagedType.LPStr)]
        string enc_name,
        [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
        byte[] overflow_data,
        ref uint name_size,
        [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 3)]
        byte[] name
    );

    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_enc_dir_name(
        [In] ref hdcrypt_key encryption_key,
        [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
        byte[] plain_dir_name,
        out hdcrypt_dir_name names
    );

    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_enc_file_name(
        [In] ref hdcrypt_key encryption_key,
        [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
        byte[] plain_file_name,
        out hdcrypt_file_name names
    );

    public string DecryptFileOrDirName(string encryptedName, byte[] overflowBytes, ContentKey parentDirectoryKey)
    {
        // 256 bytes, enough for a 255-byte name plus NUL. Whatever the native call writes to
        // nameSize is not used afterwards.
        var nameSize = (uint)(HDCRYPT_MAX_NAME_LEN + SizeOfNullTerminator);
        var name = new byte[nameSize];
        var parentDirectoryKeyInstance = parentDirectoryKey.Instance;

        // The overflow bytes are passed unchanged alongside the encrypted name, and a null array
        // marshals as a null pointer.
        var code = (CryptCode)hdcrypt_dec_name(
            ref parentDirectoryKeyInstance,
            encryptedName,
            overflowBytes,
            ref nameSize,
            name);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        // The buffer starts zeroed, so bytes the native call does not write stay NUL and trimming
        // leaves just the decoded name.
        return Encoding.UTF8.GetString(name).Trim('\0');
    }

    public IDirName EncryptDirName(string plainName, ContentKey parentDirectoryKey)
    {
        var parentDirectoryKeyInstance = parentDirectoryKey.Instance;
        // The directory and file variants differ only in the native call and in the result
        // wrapper.
        var code = (CryptCode)hdcrypt_enc_dir_name(ref parentDirectoryKeyInstance,
            Encoding.UTF8.GetBytes(plainName + "\0"), out var outputDirName);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return new DirName(outputDirName);
    }

    public IFileName EncryptFileName(string plainName, ContentKey parentDirectoryKey)
    {
        var parentDirectoryKeyInstance = parentDirectoryKey.Instance;
        var code = (CryptCode)hdcrypt_enc_file_name(ref parentDirectoryKeyInstance,
            Encoding.UTF8.GetBytes(plainName + "\0"), out var outputFileName);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return new FileName(outputFileName);
    }
}

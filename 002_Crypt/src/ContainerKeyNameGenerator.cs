/*
 * Asks the native library for the key-file name that belongs to an account and returns it as a
 * string, throwing CryptException on any non-OK code.
 */
using System.Runtime.InteropServices;
using System.Text;
using static Crypt.Constants;

namespace Crypt;

public class ContainerKeyNameGenerator : IContainerKeyNameGenerator
{
    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_get_tl_dir_key_name(
        [In, MarshalAs(UnmanagedType.LPStr)] string account,
        ref uint name_size,
        [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder name);

    public string GetContainerKeyName(string account)
    {
        // 251 + 1 = 252 characters, for a 251-character name plus its NUL terminator.
        var nameSize = (uint)(HDCRYPT_MAX_FILE_KEY_NAME + SizeOfNullTerminator);
        var stringBuilder = new StringBuilder((int)nameSize);

        var code = (CryptCode)hdcrypt_get_tl_dir_key_name(account, ref nameSize, stringBuilder);
        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return stringBuilder.ToString();
    }
}

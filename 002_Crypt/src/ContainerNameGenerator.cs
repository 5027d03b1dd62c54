/*
 * Obtains a random top-level directory name from the native library, throwing CryptException on
 * failure.
 */
using System.Runtime.InteropServices;
using System.Text;
using static Crypt.Constants;

namespace Crypt;

public class ContainerNameGenerator : IContainerNameGenerator
{
    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_get_rand_dir_name(
        ref uint name_size,
        [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder name);

    public string GetRandomDirectoryName()
    {
        // 32 characters: the 9-character prefix, 20 name characters, the 2-character container
        // suffix and a NUL.
        var nameSize = (uint)(HDCRYPT_RAND_TL_DIR_NAME_SIZE);
        var stringBuilder = new StringBuilder((int)nameSize);
        var code = (CryptCode)hdcrypt_get_rand_dir_name(ref nameSize, stringBuilder);
        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return stringBuilder.ToString();
    }
}

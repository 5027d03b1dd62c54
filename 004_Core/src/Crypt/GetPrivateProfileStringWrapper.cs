/*
 * Reads single values from the ".CryptInfo" section of an INI-style file. On Windows it calls the
 * Win32 GetPrivateProfileString, and elsewhere it calls WindowsHost.PrivateProfile. Every read
 * passes InvalidIniIdentifier as the default, so a missing key or file yields "invalid" rather
 * than an empty string.
 */
using System.Text;
using Crypt;

namespace Core.Crypt
{
    public class GetPrivateProfileStringWrapper : IGetPrivateProfileString
    {
        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetPrivateProfileString", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int NativeGetPrivateProfileString(string section, string key, string @default, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// This routes by operating system so the callers below never need to know which
        /// implementation answers.
        /// </summary>
        private static int GetPrivateProfileString(string section, string key, string @default, StringBuilder retVal, int size, string filePath) => System.OperatingSystem.IsWindows() ? NativeGetPrivateProfileString(section, key, @default, retVal, size, filePath) : WindowsHost.PrivateProfile.GetPrivateProfileString(section, key, @default, retVal, size, filePath);

        public string InvalidIniIdentifier { get; } = "invalid";

        public string ReadCryptInfoSection(string path)
        {
            var sb = new StringBuilder("CryptId".Length);
            // The size passed is "CryptId".Length + 1 = 8, so at most 7 characters plus the
            // terminator are copied. Longer values come back cut to 7, and the 7-letter default
            // "invalid" fits exactly.
            GetPrivateProfileString(".CryptInfo", "CryptId", InvalidIniIdentifier, sb, "CryptId".Length + 1, path);
            return sb.ToString();
        }

        public string ReadCryptIdSection(string path)
        {
            var sb = new StringBuilder(global::Crypt.Constants.HDCRYPT_RAND_TL_DIR_NAME_SIZE);
            // The buffer length equals the constant and includes the terminator, so at most
            // constant minus one characters are returned.
            GetPrivateProfileString(".CryptInfo", "CryptHash", InvalidIniIdentifier, sb, global::Crypt.Constants.HDCRYPT_RAND_TL_DIR_NAME_SIZE, path);
            return sb.ToString();
        }

        public string ReadCryptLuidSection(string path)
        {
            var sb = new StringBuilder(20);
            // A 20-character buffer returns at most 19 characters of the FolderLuid value.
            GetPrivateProfileString(".CryptInfo", "FolderLuid", InvalidIniIdentifier, sb, 20, path);
            return sb.ToString();
        }
    }
}

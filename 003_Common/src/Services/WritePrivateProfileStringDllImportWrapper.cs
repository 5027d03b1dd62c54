/*
 * Routes the ini writes for folder icons and crypt info through one Write helper. That helper
 * calls kernel32 on Windows and WindowsHost.PrivateProfile elsewhere, and turns a false result
 * into a Win32Exception.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Common.Services
{
    /// <summary>
    /// Writes ini entries through kernel32's WritePrivateProfileString (Windows only). The sync
    /// folder icons are single-icon files, so the index is 0 on every Windows version.
    /// </summary>
    public class WritePrivateProfileStringDllImportWrapper : IWritePrivateProfileStringDllImport
    {
        /// <summary>
        /// The desktop.ini section Explorer reads a folder's custom icon settings from.
        /// </summary>
        private const string ShellClassInfoSection = ".ShellClassInfo";

        /// <summary>
        /// SetLastError lets Write read the native error code through Marshal.GetLastWin32Error;
        /// CharSet.Unicode binds the wide-character entry point.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool WritePrivateProfileString(string section, string key, string value, string filePath);

        public void WriteIconFile(string value, string filePath) => Write(ShellClassInfoSection, "IconFile", value, filePath);

        public void WriteIconIndexGreaterWin10(string filePath) => Write(ShellClassInfoSection, "IconIndex", "0", filePath);

        public void WriteIconIndexLessWin10(string filePath) => Write(ShellClassInfoSection, "IconIndex", "0", filePath);

        public void WriteCryptInfoToCryptIni(string filePath, string encryptedName, string luid)
        {
            // These are two separate writes: if the id write throws, the luid is not written.
            Write(Constants.CryptInfoSection, Constants.CryptIniIdKey, encryptedName, filePath);
            Write(Constants.CryptInfoSection, Constants.CryptIniLuidKey, luid, filePath);
        }

        /// <summary>
        /// A null key removes the whole section.
        /// </summary>
        public void RemoveCryptInfoFromIni(string filePath) => Write(Constants.CryptInfoSection, null, null, filePath);

        private static void Write(string section, string key, string value, string filePath)
        {
            if (!(OperatingSystem.IsWindows()
                    ? WritePrivateProfileString(section, key, value, filePath)
                    : WindowsHost.PrivateProfile.WritePrivateProfileString(section, key, value, filePath)))
            {
                // A false return carries no reason, so the last error code becomes the exception's
                // message.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }
    }
}

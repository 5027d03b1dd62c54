/*
 * Declares the native Shell32 entry points for change notification, file operations and
 * known-folder lookup as internal static imports.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.Adapter
{
    /// <summary>
    /// Shell32.dll: http://www.pinvoke.net/default.aspx/shell32/shell32.html
    /// </summary>
    internal static class Shell32Dll
    {
        /// <summary>
        /// SetLastError lets the caller read the Win32 error after SHChangeNotify through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("Shell32.dll", CharSet=CharSet.Auto, SetLastError = true)]
        // ReSharper disable once InconsistentNaming
        public static extern void SHChangeNotify(Int32 eventId, UInt32 flags, IntPtr item1, IntPtr item2);

        // API: http://msdn.microsoft.com/en-us/library/bb762164(VS.85).aspx
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        // ReSharper disable once InconsistentNaming
        public static extern int SHFileOperation(ref FileOperation fileOperation);

        /// <summary>
        /// Unicode marshaling is used, the LPStruct Guid passes the folder id by pointer, and the
        /// path comes back as a managed string.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out string pszPath);
    }
}

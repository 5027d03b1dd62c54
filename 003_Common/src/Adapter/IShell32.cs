/*
 * Exposes three Shell32 calls as instance methods: change notification, file operations on a
 * FileOperation structure, and known-folder path lookup.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.Adapter
{
    public interface IShell32
    {
        void SHChangeNotify(int eventId, uint flags, IntPtr item1, IntPtr item2);

        int SHFileOperation(ref FileOperation fileOperation);

        int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out string pszPath);
    }
}

/*
 * Forwards three shell32 calls to Shell32Dll and returns their results unchanged, so error codes
 * reach the caller as the native functions report them.
 */
using System;

namespace Common.Adapter;

// Calls shell32.dll, which exists only on Windows.
public class Shell32Adapter : IShell32
{
    public void SHChangeNotify(int eventId, uint flags, IntPtr item1, IntPtr item2) =>
        Shell32Dll.SHChangeNotify(eventId, flags, item1, item2);

    /// <summary>
    /// The structure is passed by ref so that changes the native call makes to it reach the caller.
    /// </summary>
    public int SHFileOperation(ref FileOperation fileOperation) => Shell32Dll.SHFileOperation(ref fileOperation);

    public int SHGetKnownFolderPath(Guid rfid, uint dwFlags, IntPtr hToken, out string pszPath) =>
        Shell32Dll.SHGetKnownFolderPath(rfid, dwFlags, hToken, out pszPath);
}

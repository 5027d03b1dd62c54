// Stands in for kernel32's GetFileInformationByHandle (a file's index on its volume and its
// number of hard links, read from the inode through statx) and FSCTL_SET_SPARSE (the Linux file
// systems store unwritten ranges sparsely without being asked, so there is nothing to mark).
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WindowsHost;

public static class FileInformation
{
    private const int AtFdCwd = -100;
    private const uint StatxBasicStats = 0x7ff;

    [DllImport("libc", SetLastError = true)]
    private static extern unsafe int statx(int dirfd, [MarshalAs(UnmanagedType.LPUTF8Str)] string pathname, int flags, uint mask, byte* statxbuf);

    /// <summary>
    /// The file's index (its inode number) and its number of hard links; a folder counts one, as
    /// folders can't be hard-linked on Windows (Linux counts their "." and their sub-folders' "..").
    /// </summary>
    public static unsafe (ulong FileIndex, uint NumberOfLinks) GetFileInformationByPath(string path)
    {
        // struct statx is the same on every architecture: stx_nlink at byte 16, stx_mode at 28, stx_ino at 32.
        var buffer = stackalloc byte[256];
        if (statx(AtFdCwd, path, 0, StatxBasicStats, buffer) != 0)
        {
            var error = Marshal.GetLastPInvokeError();
            throw error == 2 ? new FileNotFoundException("Could not find the file.", path) : new Win32Exception(error);
        }
        var isFolder = (*(ushort*)(buffer + 28) & 0xF000) == 0x4000;
        return (*(ulong*)(buffer + 32), isFolder ? 1 : *(uint*)(buffer + 16));
    }

    /// <summary>Checks that the file is there, as the call on its handle does.</summary>
    public static void ConvertToSparseFile(string path)
    {
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("Could not find the file.", path);
        }
    }
}

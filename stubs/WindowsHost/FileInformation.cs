// Stands in for kernel32's GetFileInformationByHandle (a file's index on its volume and its
// number of hard links, read from the inode through statx and ioctl) and FSCTL_SET_SPARSE (the Linux file
// systems store unwritten ranges sparsely without being asked, so there is nothing to mark).
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WindowsHost;

public static class FileInformation
{
    private const int AtFdCwd = -100;
    private const uint StatxBasicStats = 0x7ff;
    private const ulong FsIocGetVersion = 0x80087601;

    [DllImport("libc", SetLastError = true)]
    private static extern int open([MarshalAs(UnmanagedType.LPUTF8Str)] string pathname, int flags);

    [DllImport("libc")]
    private static extern int close(int fd);

    [DllImport("libc")]
    private static extern unsafe int ioctl(int fd, ulong request, long* argp);

    [DllImport("libc", SetLastError = true)]
    private static extern unsafe int statx(int dirfd, [MarshalAs(UnmanagedType.LPUTF8Str)] string pathname, int flags, uint mask, byte* statxbuf);

    /// <summary>
    /// The file's index and its number of hard links; a folder counts one, as folders can't be
    /// hard-linked on Windows (Linux counts their "." and their sub-folders' ".."). The index is the
    /// inode number with the inode's generation in its high half: Linux hands a freed inode number to
    /// the next new file at once, where NTFS's index carries a sequence number that changes on reuse.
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
        return (*(ulong*)(buffer + 32) ^ ((ulong)Generation(path) << 32), isFolder ? 1 : *(uint*)(buffer + 16));
    }

    /// <summary>The inode's generation (FS_IOC_GETVERSION), 0 where the file system keeps none.</summary>
    private static unsafe uint Generation(string path)
    {
        long generation = 0;
        var fd = open(path, 0x80800); // O_RDONLY | O_NONBLOCK | O_CLOEXEC
        if (fd < 0) return 0;
        if (ioctl(fd, FsIocGetVersion, &generation) != 0) generation = 0;
        close(fd);
        return (uint)generation;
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

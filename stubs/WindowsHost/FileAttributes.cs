// Stands in for the NTFS file attributes that Linux keeps no bits for: Hidden, System,
// NotContentIndexed, and ReadOnly on a folder (which on Windows only makes Explorer read the
// folder's desktop.ini and leaves writing inside it allowed). As NTFS keeps them with the file, they
// are kept in the file's extended attribute user.WindowsHost.Attributes, so they follow a rename
// or move and go with the file. A name that starts with "." is not hidden on Windows.
using System.Runtime.InteropServices;
using Attributes = System.IO.FileAttributes;

namespace WindowsHost;

public static class FileAttributes
{
    private const string Name = "user.WindowsHost.Attributes";
    private const Attributes Kept = Attributes.Hidden | Attributes.System | Attributes.NotContentIndexed;

    [DllImport("libc", SetLastError = true)]
    private static extern unsafe nint getxattr([MarshalAs(UnmanagedType.LPUTF8Str)] string path, string name, int* value, nuint size);

    [DllImport("libc", SetLastError = true)]
    private static extern unsafe int setxattr([MarshalAs(UnmanagedType.LPUTF8Str)] string path, string name, int* value, nuint size, int flags);

    [DllImport("libc", SetLastError = true)]
    private static extern int removexattr([MarshalAs(UnmanagedType.LPUTF8Str)] string path, string name);

    /// <summary>The attributes as Windows reports them: .NET's, without the hidden dot names, with the kept ones.</summary>
    public static unsafe Attributes Get(FileSystemInfo info)
    {
        var attributes = info.Attributes & ~Attributes.Hidden;
        int kept = 0;
        return getxattr(info.FullName, Name, &kept, sizeof(int)) == sizeof(int) ? attributes | (Attributes)kept : attributes;
    }

    /// <summary>Sets the attributes: a file's ReadOnly as .NET sets it (no write bits), the others kept with the file.</summary>
    public static unsafe void Set(FileSystemInfo info, Attributes attributes)
    {
        var kept = (int)(attributes & (info is DirectoryInfo ? Kept | Attributes.ReadOnly : Kept));
        info.Attributes = attributes & ~(Attributes)kept;
        if (kept == 0)
        {
            removexattr(info.FullName, Name);
        }
        else if (setxattr(info.FullName, Name, &kept, sizeof(int), 0) != 0)
        {
            throw new IOException($"Can't keep the attributes of '{info.FullName}'", Marshal.GetLastPInvokeError());
        }
        info.Refresh();
    }
}

/*
 * Reads a file's hard-link count and file index, and marks a file as sparse. On Windows both
 * methods open a handle with File.OpenHandle and call kernel32 through P/Invoke, turning a false
 * return into a Win32Exception that carries the last error code. On other systems they call
 * WindowsHost.FileInformation instead. The handle lives only for the call and is released by
 * using.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Common.Adapter;

// Calls kernel32.dll on Windows, elsewhere the Windows host stand-in (stubs/WindowsHost).
public class Win32FileApi : IWin32FileApi
{
    private const uint FsctlSetSparse = 0x000900C4;

    /// <summary>
    /// Sequential layout keeps the fields in the order the native call fills them, so no field may
    /// be moved, added or removed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct ByHandleFileInformation
    {
        public uint FileAttributes;
        public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
        public uint VolumeSerialNumber;
        public uint FileSizeHigh;
        public uint FileSizeLow;
        public uint NumberOfLinks;
        public uint FileIndexHigh;
        public uint FileIndexLow;
    }

    /// <summary>
    /// SetLastError = true makes the error code readable through Marshal.GetLastWin32Error after a
    /// failed call.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GetFileInformationByHandle(SafeFileHandle hFile, out ByHandleFileInformation lpFileInformation);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, System.IntPtr inBuffer, int nInBufferSize,
        System.IntPtr outBuffer, int nOutBufferSize, out int pBytesReturned, System.IntPtr lpOverlapped);

    /// <summary>
    /// The link count and the file index, which together with the volume identify a file across
    /// its hard links.
    /// </summary>
    public IWin32FileInformation GetFileInformationByPath(string path)
    {
        if (!OperatingSystem.IsWindows())
        {
            var (index, links) = WindowsHost.FileInformation.GetFileInformationByPath(path);
            // Splits the 64-bit index into two halves; for an index of 4294967298 the high part is
            // 1 and the low part is 2.
            return new Win32FileInformation(path, links, (uint)(index >> 32), (uint)index);
        }

        // Shared for read, write and delete so the file can be inspected while other handles keep
        // it open.
        using var handle = File.OpenHandle(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        if (!GetFileInformationByHandle(handle, out var info))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return new Win32FileInformation(path, info.NumberOfLinks, info.FileIndexHigh, info.FileIndexLow);
    }

    public void ConvertToSparseFile(string path)
    {
        if (!OperatingSystem.IsWindows())
        {
            WindowsHost.FileInformation.ConvertToSparseFile(path);
            return;
        }

        using var handle = File.OpenHandle(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
        if (!DeviceIoControl(handle, FsctlSetSparse, System.IntPtr.Zero, 0, System.IntPtr.Zero, 0, out _, System.IntPtr.Zero))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }
    }

    private sealed record Win32FileInformation(string Path, uint NumberOfLinks, uint FileIndexHigh, uint FileIndexLow) : IWin32FileInformation;
}

/*
 * Managed copy of the shell's file-operation structure. Sequential layout means field order and
 * types must match the native struct, and wFunc and fAnyOperationsAborted are marshalled as 4-byte
 * values.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.Adapter
{
    /// <summary>
    /// SHFILEOPSTRUCT for SHFileOperation: the paths are double-null-terminated lists.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct FileOperation
    {
        public IntPtr hwnd;
        [MarshalAs(UnmanagedType.U4)] public int wFunc;
        public string pFrom;
        public string pTo;
        public short fFlags;
        [MarshalAs(UnmanagedType.Bool)] public bool fAnyOperationsAborted;
        public IntPtr hNameMappings;
        public string lpszProgressTitle;
    }
}

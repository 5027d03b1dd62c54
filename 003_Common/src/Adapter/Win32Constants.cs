/*
 * Collects Win32 numeric constants used with native file calls: error codes, an access right,
 * share-mode bits, creation dispositions, a backup-semantics flag and the sparse-file control
 * code.
 */
using System;

namespace Common.Adapter
{
    public static class Win32ErrorCodes
    {
        public const Int32 ERROR_SUCCESS = 0;
        public const Int32 ERROR_FILE_NOT_FOUND = 2;
        public const Int32 ERROR_PATH_NOT_FOUND = 3;
        public const Int32 ERROR_INVALID_HANDLE = 6;
    }

    public static class Win32FileAccessRights
    {
        public const UInt32 FILE_READ_ATTRIBUTES = 128;
    }

    public static class Win32FileShareModes
    {
        /// <summary>
        /// Share modes are bit flags and combine with OR; for example, read plus write is 1 | 2 =
        /// 3, while ZERO shares nothing.
        /// </summary>
        public const UInt32 ZERO = 0;
        public const UInt32 FILE_SHARE_READ = 1;
        public const UInt32 FILE_SHARE_WRITE = 2;
        public const UInt32 FILE_SHARE_DELETE = 4;
    }

    public static class Win32FileCreationDisposition
    {
        public const UInt32 CREATE_NEW = 1;
        public const UInt32 CREATE_ALWAYS = 2;
        public const UInt32 OPEN_EXISTING = 3;
        public const UInt32 OPEN_ALWAYS = 4;
        public const UInt32 TRUNCATE_EXISTING = 5;
    }

    public static class Win32FileFlagsAndAttributes
    {                      
        /// <summary>
        /// Backup semantics is the flag Win32 requires to open a handle to a directory.
        /// </summary>
        public const UInt32 FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;        
    }

    // ReSharper disable once InconsistentNaming
    public enum Win32EIOControlCode
    {
        FSCTL_SET_SPARSE = 590020,
    }            
}

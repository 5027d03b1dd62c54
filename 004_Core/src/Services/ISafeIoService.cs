/*
 * Wraps file and folder operations, many of which report their outcome as a bool instead of a void
 * call. They cover deleting, moving, copying, creating and reading files, attribute changes,
 * folder size, existence checks, enumeration, path and filename validation, directory creation,
 * and moving to the recycle bin. GetFileLastModifiedUtcTime returns DateTime?, so callers must
 * handle the case where no time comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Adapter;

namespace Core.Services
{
    public interface ISafeIoService
    {
        bool DeleteFile(string filePath);

        bool MoveFile(string oldFilePath, string newFilePath);

        DateTime? GetFileLastModifiedUtcTime(string path);

        bool CreateFile(string fileName);

        bool CreateFile(string fileName, string content);

        string ReadAllText(string path);

        /// <summary>
        /// recursively defaults to true, so a call without the second argument also removes the
        /// folder's contents.
        /// </summary>
        void DeleteFolder(string folder, bool recursively = true);

        bool IsFolderWritable(string path);

        long GetFolderSize(string folderName);

        void SetDirectoryAttributes(string fullPath, FileAttributes directoryAttributes);

        bool MoveFolder(string oldPath, string newPath);

        bool CopyFolder(string oldPath, string newPath);

        bool IsPathTooLong(string path);

        void SetFileAttributes(string localFilePath, FileAttributes attributes);

        bool FileExists(string path);

        bool DirectoryExists(string path);

        IFileSystemInfo GetFileSystemInfo(string path);

        IEnumerable<IFileSystemInfo> GetFileSystemInfoOfDir(string fullPath);

        bool ValidatePathLength(string path);

        bool ValidateFilename(string path);
    
        bool EnsureDirectory(string path);

        bool TryMoveToRecycleBin(string path);
    }
}

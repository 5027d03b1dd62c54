/*
 * Abstracts directory operations on string paths: existence checks, creation, moves, deletes,
 * listing files, folders and entries, and setting write times. Creation and parent lookup return
 * IDirectoryInfo wrappers, while listings return plain path strings. Two members take a current
 * sync folder path and return arrays of folder or file paths for it.
 */
using System;
using System.Collections.Generic;

namespace Common.Adapter
{
    public interface IDirectory
    {
        bool Exists(string path);

        IDirectoryInfo CreateDirectory(string path);

        void Move(string sourceDirName, string destDirName);

        IDirectoryInfo GetParent(string path);

        void Delete(string path);

        void Delete(string path, bool recursive);

        string[] GetFiles(string path);

        string[] GetFiles(string path, string searchPattern);

        IEnumerable<string> EnumerateDirectories(string path);

        IEnumerable<string> EnumerateFileSystemEntries(string path);

        string[] GetDirectories(string path);

        string[] GetFileSystemEntries(string path);

        string[] GetFileSystemEntries(string path, string searchPattern);

        string GetSelectedFileOrFolderName(string path);

        string[] GetAllFolderPathsOfCurrentSyncFolder(string currentSyncPath);

        string[] GetAllFilePathsOfCurrentSyncFolder(string currentSyncPath);

        void SetLastWriteTime(string path, DateTime dt);
    }
}

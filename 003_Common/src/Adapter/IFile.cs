/*
 * Abstracts static file operations on string paths: existence, reading and writing text and bytes,
 * copying, moving, deleting, timestamps and attributes. Opening or creating a file returns an
 * IFileStream wrapper, except CreateText, which returns a plain StreamWriter. Alongside it,
 * IFileInfo is a per-file wrapper with length, copy and move, and IFileInfoFactory builds one from
 * a path.
 */
using System;
using System.IO;

namespace Common.Adapter
{
    public interface IFile
    {
        bool Exists(string path);

        void SetLastWriteTime(string path, DateTime lastWriteTime);

        void SetCreationTime(string path, DateTime creationTime);

        FileAttributes GetAttributes(string path);

        string ReadAllText(string path);

        byte[] ReadAllBytes(string path);

        void WriteAllText(string path, string contents);

        void Delete(string path);

        IFileStream Create(string path);

        IFileStream Open(string path, FileMode mode);

        /// <summary>
        /// The overload taking access and share lets callers control how other handles may use the
        /// opened file at the same time.
        /// </summary>
        IFileStream Open(string path, FileMode mode, FileAccess access, FileShare share);

        StreamWriter CreateText(string fileName);

        void Move(string oldPath, string newPath);

        void WriteAllBytes(string path, byte[] contents);

        void Copy(string sourceFileName, string destFileName);

        void Copy(string sourceFileName, string destFileName, bool overwrite);

        DateTime GetLastWriteTimeUtc(string path);

        /// <summary>
        /// Synchronous version that replaces some functionality that used to be here in IFile.SetAttributesAsync()
        /// </summary>
        void SetAttributes(string localFilePath, FileAttributes attributes);

        IFileStream OpenRead(string path);

        void AppendAllText(string filePath, string message);
    }

    public interface IFileInfo : IFileSystemInfo
    {
        long Length { get; }

        IFileInfo CopyTo(string destFileName, bool overwrite);

        void MoveTo(string path);
    }

    public interface IFileInfoFactory
    {
        IFileInfo NewFileInfo(string path);
    }
}

using System;
using System.IO;

namespace Common.Exceptions
{
    /// <summary>
    /// The path of a local file or folder met while reading the sync folder is too long; FullPath
    /// names it.
    /// </summary>
    [Serializable()]
    public class LocalPathTooLongException : Exception
    {
        public LocalPathTooLongException(FileSystemInfo fileSystemInfo, Exception innerException) : base(innerException.Message, innerException)
        {
            FullPath = fileSystemInfo.FullName;
        }

        public string FullPath { get; }
    }
}

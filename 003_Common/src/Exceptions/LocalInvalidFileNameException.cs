using System;
using System.IO;

namespace Common.Exceptions
{
    /// <summary>
    /// A local file or folder met while reading the sync folder has a name the file system does not
    /// support; FullPath names it.
    /// </summary>
    [Serializable()]
    public class LocalInvalidFileNameException : Exception
    {
        public LocalInvalidFileNameException(FileSystemInfo fileSystemInfo, Exception innerException) : base(innerException.Message, innerException)
        {
            FullPath = fileSystemInfo.FullName;
        }

        public string FullPath { get; }
    }
}

using System;
using System.IO;

namespace Common.Exceptions
{
    /// <summary>
    /// A local file or folder met while reading the sync folder may not be accessed; FullPath names
    /// it.
    /// </summary>
    [Serializable()]
    public class LocalSecurityException : Exception
    {
        public LocalSecurityException(FileSystemInfo fileSystemInfo, Exception innerException) : base(innerException.Message, innerException)
        {
            FullPath = fileSystemInfo.FullName;
        }

        public string FullPath { get; }
    }
}

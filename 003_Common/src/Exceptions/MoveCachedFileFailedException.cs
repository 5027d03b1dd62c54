using System;

namespace Common.Exceptions
{
    /// <summary>
    /// A downloaded file could not be moved from the cache to its place in the sync folder.
    /// </summary>
    [Serializable()]
    public class MoveCachedFileFailedException : Exception
    {
        public MoveCachedFileFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

using System;

namespace Common.Exceptions
{
    /// <summary>
    /// A remote file that was asked for does not exist; the inner exception is the failed request.
    /// </summary>
    [Serializable()]
    public class RemoteFileNotFoundException : Exception
    {
        public RemoteFileNotFoundException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }
}

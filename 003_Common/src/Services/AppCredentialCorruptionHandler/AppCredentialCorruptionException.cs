/*
 * Serializable exception type that can carry another exception as its cause.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Services.AppCredentialCorruptionHandler
{
    [Serializable]
    public class AppCredentialCorruptionException : Exception
    {
        public AppCredentialCorruptionException()
        { }

        /// <summary>
        /// Keeps the underlying failure as InnerException without adding its own message text.
        /// </summary>
        public AppCredentialCorruptionException(Exception innerException)
            : base(string.Empty, innerException)
        { }

        /// <summary>
        /// Lets binary serialization rebuild the exception from stored data.
        /// </summary>
        protected AppCredentialCorruptionException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }
}

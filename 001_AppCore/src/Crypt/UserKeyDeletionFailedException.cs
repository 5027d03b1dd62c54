/*
 * Defines an exception for a failed user key deletion, thrown either bare or wrapping the
 * exception that caused the failure.
 */
namespace App.Core.Crypt
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class UserKeyDeletionFailedException : Exception
    {
        public UserKeyDeletionFailedException()
        {
        }

        /// <summary>
        /// The message is empty, so the cause can only be read from the inner exception.
        /// </summary>
        public UserKeyDeletionFailedException(Exception innerException) : base(string.Empty, innerException)
        {
        }

        protected UserKeyDeletionFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}

/*
 * Defines an exception for a failed error report zip creation, offering message,
 * message-with-cause, parameterless and serialization constructors in the shape of the email-send
 * exception.
 */
namespace App.Core.ErrorReport
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ErrorReportZipCreationFailedException : Exception
    {
        public ErrorReportZipCreationFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Wraps the underlying error, such as an I/O failure, so handlers keep the original cause.
        /// </summary>
        public ErrorReportZipCreationFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ErrorReportZipCreationFailedException()
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data through the base Exception constructor.
        /// </summary>
        protected ErrorReportZipCreationFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}

/*
 * Defines an exception for a failed error report email send, with the usual constructors for no
 * message, a message, a message with a cause, and serialization.
 */
namespace App.Core.ErrorReport
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ErrorReportEmailSendFailedException : Exception
    {
        public ErrorReportEmailSendFailedException()
        {
        }

        public ErrorReportEmailSendFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as the inner exception so its stack trace survives.
        /// </summary>
        public ErrorReportEmailSendFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by the runtime to rebuild the exception from serialized data.
        /// </summary>
        protected ErrorReportEmailSendFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}

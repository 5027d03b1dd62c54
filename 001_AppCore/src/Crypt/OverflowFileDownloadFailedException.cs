/*
 * Defines an exception that wraps the WebException from a failed download as its inner exception
 * and adds an OperationExecutionError reason that callers can inspect.
 */
namespace App.Core.Crypt
{
    using Common.Enumerations;
    using System;
    using System.Net;
    using System.Runtime.Serialization;

    [Serializable]
    public class OverflowFileDownloadFailedException : Exception
    {
        public OverflowFileDownloadFailedException(string message, WebException webException, OperationExecutionError reason) : base(message, webException)
        {
            Reason = reason;
        }

        protected OverflowFileDownloadFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }

        /// <summary>
        /// Get-only, so only the public constructor sets it; the serialization constructor leaves
        /// it at its default value.
        /// </summary>
        public OperationExecutionError Reason { get; }
    }
}

/*
 * Defines a serializable download-failure exception that carries an OperationExecutionError code,
 * defaulting to DownloadFileException when a caller supplies none.
 */
using System;
using System.Runtime.Serialization;
using Common.Enumerations;

namespace Common.Exceptions
{
    [Serializable()]
    public class DownloadFileFailedException : Exception
    {
        /// <summary>
        /// Typed copy of the code; the same value is also placed in Data so it travels with generic
        /// exception handling.
        /// </summary>
        public OperationExecutionError Error { get; }

        /// <summary>
        /// Each public constructor sets Error and Data together, so both hold the same code for
        /// instances built through them.
        /// </summary>
        public DownloadFileFailedException(OperationExecutionError error = OperationExecutionError.DownloadFileException)
        {
            Error = error;
            this.Data["OperationExecutionError"] = error;
        }

        public DownloadFileFailedException(string message, OperationExecutionError error = OperationExecutionError.DownloadFileException) : base(message)
        {
            Error = error;
            this.Data["OperationExecutionError"] = error;
        }

        public DownloadFileFailedException(string message, Exception innerException, OperationExecutionError error = OperationExecutionError.DownloadFileException) : base(message, innerException)
        {
            Error = error;
            this.Data["OperationExecutionError"] = error;
        }

        protected DownloadFileFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}

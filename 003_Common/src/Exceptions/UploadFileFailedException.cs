/*
 * Keeps the failure's OperationExecutionError twice: as the Error property and in Data under
 * "OperationExecutionError". Code that holds only an Exception can still read the reason.
 */
using System;
using System.Runtime.Serialization;
using Common.Enumerations;

namespace Common.Exceptions
{
    /// <summary>
    /// An upload failed; Error tells the sync error list why.
    /// </summary>
    [Serializable()]
    public class UploadFileFailedException : Exception
    {
        public OperationExecutionError Error { get; }

        /// <summary>
        /// With a null inner exception the message is null, and Exception then supplies its default
        /// text.
        /// </summary>
        public UploadFileFailedException(Exception innerException, OperationExecutionError error = OperationExecutionError.UploadFileException)
            : base(innerException?.Message, innerException)
        {
            Error = error;
            this.Data["OperationExecutionError"] = error;
        }

        protected UploadFileFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}

/*
 * Defines a serializable exception for failed deletes that carries the affected path.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Exceptions
{
    [Serializable()]
    public class DeleteFailedException : Exception
    {
        public DeleteFailedException(string message, string path) : base(message)
        {
            // The path goes under the "path" key of Data rather than into a property, so handlers
            // read it from Data.
            this.Data["path"] = path;
        }

        protected DeleteFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}

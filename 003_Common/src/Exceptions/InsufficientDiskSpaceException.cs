/*
 * Thrown with a fixed message. The protected constructor lets the serializer rebuild the exception
 * from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Exceptions
{
    /// <summary>
    /// The local disk is full.
    /// </summary>
    [Serializable()]
    public class InsufficientDiskSpaceException : Exception
    {
        /// <summary>
        /// The message is a fixed literal, not taken from any resource.
        /// </summary>
        public InsufficientDiskSpaceException() : base("There is not enough space on the disk.")
        {
        }

        protected InsufficientDiskSpaceException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}

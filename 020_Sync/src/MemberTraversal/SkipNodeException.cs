/*
 * Exception type with no state beyond a message and an optional inner exception; callers catch it
 * by type.
 */
using System;

namespace Sync.MemberTraversal;

[Serializable]
public class SkipNodeException : Exception
{
    public SkipNodeException()
    {
    }

    /// <summary>
    /// Takes the cause first and the message second, the reverse of Exception's own constructor, so
    /// callers can pass only the wrapped exception.
    /// </summary>
    public SkipNodeException(Exception innerException, string message = "")
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Lets the serialization runtime rebuild the exception from stored data.
    /// </summary>
    protected SkipNodeException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

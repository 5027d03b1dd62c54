/*
 * Shared base for the already-buffered, deleted and not-buffered cases, so one catch can handle
 * every buffer failure.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class MemberBufferException : Exception
{
    public MemberBufferException(string message) : base(message)
    {
    }

    protected MemberBufferException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

/*
 * Buffer exception for an id that is absent from the buffer, with the id in the message. It is
 * catchable as MemberBufferException.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class MemberNotBufferedException : MemberBufferException
{
    public MemberNotBufferedException(long id) : base($"Member Id {id} not in Buffer.")
    {
    }

    protected MemberNotBufferedException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

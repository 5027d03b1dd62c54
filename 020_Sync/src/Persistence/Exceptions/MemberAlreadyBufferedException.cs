/*
 * Buffer exception for adding an id that is already present, with the id in the message. It is
 * catchable as MemberBufferException.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class MemberAlreadyBufferedException : MemberBufferException
{
    public MemberAlreadyBufferedException(long id) : base($"Member id {id} already buffered.")
    {
    }

    protected MemberAlreadyBufferedException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

/*
 * Buffer exception for an id already marked deleted, with the id in the message. It is catchable
 * as MemberBufferException.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class MemberDeletedException : MemberBufferException
{
    public MemberDeletedException(long id) : base($"Member Id {id} already deleted.")
    {
    }

    protected MemberDeletedException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

/*
 * Constraint violation for a duplicate luid, with the luid placed in the message. Handlers
 * catching LocalMemberConstraintViolationException also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class LocalMemberUniqueLuidConstraintViolationException : LocalMemberConstraintViolationException
{
    public LocalMemberUniqueLuidConstraintViolationException(string luid) : base($"LocalMember with Luid '{luid}' already exists!")
    {
    }

    protected LocalMemberUniqueLuidConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

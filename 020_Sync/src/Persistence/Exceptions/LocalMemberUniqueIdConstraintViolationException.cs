/*
 * Constraint violation for a duplicate numeric id, with the id placed in the message. It is
 * catchable as LocalMemberConstraintViolationException.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class LocalMemberUniqueIdConstraintViolationException : LocalMemberConstraintViolationException
{
    public LocalMemberUniqueIdConstraintViolationException(long id) : base($"LocalMember with Id '{id}' already exists!")
    {
    }

    protected LocalMemberUniqueIdConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

/*
 * Signals that a cloud member with the same numeric Id already exists. The message carries the Id,
 * and CloudMemberConstraintViolationException handlers also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class CloudMemberUniqueIdConstraintViolationException : CloudMemberConstraintViolationException
{
    public CloudMemberUniqueIdConstraintViolationException(long id) : base($"CloudMember with Id '{id}' already exists!")
    {
    }

    protected CloudMemberUniqueIdConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

/*
 * Constraint violation for a duplicate pid, with the pid placed in the message. Handlers catching
 * LocalMemberConstraintViolationException also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class LocalMemberUniquePidConstraintViolationException : LocalMemberConstraintViolationException
{
    public LocalMemberUniquePidConstraintViolationException(string pid) : base($"LocalMember with Pid '{pid}' already exists!")
    {
    }

    protected LocalMemberUniquePidConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

/*
 * Signals that a cloud member with the same Pid already exists. The message quotes the Pid, and
 * CloudMemberConstraintViolationException handlers also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class CloudMemberUniquePidConstraintViolationException : CloudMemberConstraintViolationException
{
    public CloudMemberUniquePidConstraintViolationException(string pid) : base($"CloudMember with Pid '{pid}' already exists!")
    {
    }

    protected CloudMemberUniquePidConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

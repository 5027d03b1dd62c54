/*
 * Signals that a crypt container has no Luid. Its message is fixed and carries no value, and
 * ContainerConstraintViolationException handlers also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class ContainerLuidNullOrEmptyConstraintViolationException : ContainerConstraintViolationException
{
    public ContainerLuidNullOrEmptyConstraintViolationException() : base("CryptContainer has no Luid!")
    {
    }

    protected ContainerLuidNullOrEmptyConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

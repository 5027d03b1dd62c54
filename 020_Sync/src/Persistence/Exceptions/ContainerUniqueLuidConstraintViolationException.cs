/*
 * Thrown when a crypt container with the given luid already exists; the message carries that luid,
 * and the protected constructor rebuilds the exception from serialized data.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class ContainerUniqueLuidConstraintViolationException : ContainerConstraintViolationException
{
    public ContainerUniqueLuidConstraintViolationException(string luid) : base($"CryptContainer with Luid '{luid}' already exists!")
    {
    }

    protected ContainerUniqueLuidConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

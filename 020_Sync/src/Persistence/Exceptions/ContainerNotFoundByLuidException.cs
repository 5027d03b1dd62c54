/*
 * Signals that no crypt container has the given Luid. The message quotes the Luid, and handlers of
 * ContainerNotFoundException also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class ContainerNotFoundByLuidException : ContainerNotFoundException
{
    public ContainerNotFoundByLuidException(string luid) : base($"Could not find CryptContainer with Luid '{luid}'!")
    {
    }

    protected ContainerNotFoundByLuidException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

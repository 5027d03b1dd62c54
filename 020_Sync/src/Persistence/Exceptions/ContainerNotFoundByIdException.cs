/*
 * Signals that no crypt container has the given numeric Id. The message carries the Id, and
 * handlers of ContainerNotFoundException also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class ContainerNotFoundByIdException : ContainerNotFoundException
{
    public ContainerNotFoundByIdException(long id) : base($"Could not find CryptContainer with Id '{id}'!")
    {
    }

    protected ContainerNotFoundByIdException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

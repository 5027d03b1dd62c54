using System;

namespace Sync.Persistence.Exceptions;

/// <summary>
/// Base of the crypt container lookups by Id and by Luid.
/// </summary>
[Serializable]
public class ContainerNotFoundException : Exception
{
    public ContainerNotFoundException(string message) : base(message)
    {
    }

    protected ContainerNotFoundException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

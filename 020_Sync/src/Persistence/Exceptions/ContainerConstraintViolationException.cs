using System;

namespace Sync.Persistence.Exceptions;

/// <summary>
/// Base of the crypt container constraint violations on the Luid.
/// </summary>
[Serializable]
public class ContainerConstraintViolationException : Exception
{
    public ContainerConstraintViolationException(string message) : base(message)
    {
    }

    protected ContainerConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

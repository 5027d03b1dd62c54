using System;

namespace Sync.Persistence.Exceptions;

/// <summary>
/// Base of the cloud member lookups by Id and by Pid.
/// </summary>
[Serializable]
public class CloudMemberNotFoundException : Exception
{
    public CloudMemberNotFoundException(string message) : base(message)
    {
    }

    protected CloudMemberNotFoundException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

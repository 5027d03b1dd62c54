using System;

namespace Sync.Persistence.Exceptions;

/// <summary>
/// Base of the cloud member constraint violations (unique Id and Pid, a missing ParentPid).
/// </summary>
[Serializable]
public class CloudMemberConstraintViolationException : Exception
{
    public CloudMemberConstraintViolationException(string message) : base(message)
    {
    }

    protected CloudMemberConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

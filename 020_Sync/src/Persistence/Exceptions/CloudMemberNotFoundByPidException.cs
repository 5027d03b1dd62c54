/*
 * Signals that no cloud member has the given Pid string. The message quotes the Pid, and handlers
 * of CloudMemberNotFoundException also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class CloudMemberNotFoundByPidException : CloudMemberNotFoundException
{
    public CloudMemberNotFoundByPidException(string pid) : base($"Could not find CloudMember with Pid '{pid}'!")
    {
    }

    protected CloudMemberNotFoundByPidException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

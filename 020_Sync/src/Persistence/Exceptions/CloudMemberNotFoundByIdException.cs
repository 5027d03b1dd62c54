/*
 * Signals that no cloud member has the given numeric Id. The message carries the Id, and handlers
 * of CloudMemberNotFoundException also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class CloudMemberNotFoundByIdException : CloudMemberNotFoundException
{
    public CloudMemberNotFoundByIdException(long id) : base($"Could not find CloudMember with Id '{id}'!")
    {
    }

    protected CloudMemberNotFoundByIdException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

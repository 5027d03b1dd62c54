/*
 * Not-found exception whose message embeds the requested pid. Handlers catching
 * LocalMemberNotFoundException also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class LocalMemberNotFoundByPidException : LocalMemberNotFoundException
{
    public LocalMemberNotFoundByPidException(string pid) : base($"Could not find LocalMember with pid '{pid}'!")
    {
    }

    protected LocalMemberNotFoundByPidException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

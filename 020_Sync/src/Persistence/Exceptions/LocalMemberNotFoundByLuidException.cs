/*
 * Not-found exception whose message embeds the requested luid. Handlers catching
 * LocalMemberNotFoundException also catch it.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class LocalMemberNotFoundByLuidException : LocalMemberNotFoundException
{
    public LocalMemberNotFoundByLuidException(string luid) : base($"Could not find LocalMember with Luid '{luid}'!")
    {
    }

    protected LocalMemberNotFoundByLuidException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

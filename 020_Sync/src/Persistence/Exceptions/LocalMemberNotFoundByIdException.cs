/*
 * Not-found exception whose message embeds the requested numeric id. It is catchable as
 * LocalMemberNotFoundException.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class LocalMemberNotFoundByIdException : LocalMemberNotFoundException
{
    /// <summary>
    /// The id is nullable, and a null id appears as nothing between the quotes.
    /// </summary>
    public LocalMemberNotFoundByIdException(long? id) : base($"Could not find LocalMember with Id '{id}'!")
    {
    }

    protected LocalMemberNotFoundByIdException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

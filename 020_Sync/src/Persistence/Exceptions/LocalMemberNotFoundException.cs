/*
 * Common base for the Id, Luid and Pid lookup failures, which pass their formatted message through
 * its only public constructor.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class LocalMemberNotFoundException : Exception
{
    public LocalMemberNotFoundException(string message) : base(message)
    {
    }

    protected LocalMemberNotFoundException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

/*
 * Base for the unique Id, Luid and Pid violations and the children-before-parent violation, so one
 * catch handles all four.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class LocalMemberConstraintViolationException : Exception
{
    public LocalMemberConstraintViolationException()
    {
    }

    /// <summary>
    /// Subclasses pass their formatted text through here.
    /// </summary>
    public LocalMemberConstraintViolationException(string message) : base(message)
    {
    }

    protected LocalMemberConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

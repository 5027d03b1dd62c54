/*
 * Constraint violation that carries no custom message. Because it derives from
 * LocalMemberConstraintViolationException, handlers catching that base also catch this.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class LocalMemberDeleteAllChildrenBeforeParentConstraintViolationException : LocalMemberConstraintViolationException
{
    /// <summary>
    /// No message is passed, so Message holds the runtime's default text.
    /// </summary>
    public LocalMemberDeleteAllChildrenBeforeParentConstraintViolationException()
    {
    }

    protected LocalMemberDeleteAllChildrenBeforeParentConstraintViolationException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

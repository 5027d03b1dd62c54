/*
 * Exception with a fixed message for a member id of 0. It derives straight from Exception, outside
 * the buffer hierarchy.
 */
using System;

namespace Sync.Persistence.Exceptions;

[Serializable]
public class MemberIdZeroException : Exception
{
    public MemberIdZeroException() : base("Member with Id 0 is invalid!")
    {
    }

    protected MemberIdZeroException(
        System.Runtime.Serialization.SerializationInfo serializationInfo,
        System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

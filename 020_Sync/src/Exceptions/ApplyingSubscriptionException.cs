/*
 * Exception with no message or payload, marked serializable and given the constructor that
 * rebuilds it from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Sync.Exceptions;

[Serializable]
public class ApplyingSubscriptionException : Exception
{
    public ApplyingSubscriptionException()
    {
    }

    protected ApplyingSubscriptionException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}

/*
 * An exception holding only a message, plus a protected constructor for rebuilding it from
 * serialized data.
 */
using System.Runtime.Serialization;

namespace Sync.Synchronization.SyncEngine;

[Serializable]
public class SkipMemberException : Exception
{
    public SkipMemberException(string message) : base(message)
    {
    }

    protected SkipMemberException(
        SerializationInfo serializationInfo,
        StreamingContext streamingContext
    ) : base(serializationInfo, streamingContext)
    {
    }
}

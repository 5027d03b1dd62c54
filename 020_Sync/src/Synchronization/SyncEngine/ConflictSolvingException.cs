/*
 * An exception carrying only a message, with a protected constructor that rebuilds it from
 * serialized data.
 */
using System.Runtime.Serialization;

namespace Sync.Synchronization.SyncEngine;

[Serializable]
public class ConflictSolvingException : Exception
{
    public ConflictSolvingException(string message) : base(message)
    {
    }

    /// <summary>
    /// Used by the runtime when deserializing; it passes stored state through to the base
    /// Exception.
    /// </summary>
    protected ConflictSolvingException(
        SerializationInfo serializationInfo,
        StreamingContext streamingContext
    ) : base(serializationInfo, streamingContext)
    {
    }
}

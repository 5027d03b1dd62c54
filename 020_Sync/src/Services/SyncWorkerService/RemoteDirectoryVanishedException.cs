/*
 * A distinct exception type with no message or extra data of its own, so callers can catch it by
 * type.
 */
using System;
using System.Runtime.Serialization;

namespace Sync.Services.SyncWorkerService;

[Serializable]
public class RemoteDirectoryVanishedException : Exception
{
    public RemoteDirectoryVanishedException()
    {
    }

    /// <summary>
    /// Lets Exception deserialization restore the base state, which the Serializable attribute
    /// requires.
    /// </summary>
    protected RemoteDirectoryVanishedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}

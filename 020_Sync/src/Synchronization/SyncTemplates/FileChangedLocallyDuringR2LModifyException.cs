/*
 * An exception type with a message constructor and a protected serialization constructor; it adds
 * no fields or behaviour beyond Exception.
 */
using System.Runtime.Serialization;

namespace Sync.Synchronization.SyncTemplates;

[Serializable]
public class FileChangedLocallyDuringR2LModifyException : Exception
{
    public FileChangedLocallyDuringR2LModifyException(string message) : base(message)
    {
    }

    protected FileChangedLocallyDuringR2LModifyException(
        SerializationInfo serializationInfo,
        StreamingContext streamingContext
    ) : base(serializationInfo, streamingContext)
    {
    }
}

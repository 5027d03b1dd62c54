/*
 * Defines a serializable exception type that adds no fields or behaviour to Exception, offering
 * only the standard parameterless, message and serialization constructors.
 */
using System;
using System.Runtime.Serialization;


namespace App.Core.BackupAndRestore.Exceptions;

[Serializable]
public class BackupAndRestoreStateContextNotRespondingException : Exception
{
    public BackupAndRestoreStateContextNotRespondingException()
    {
    }

    public BackupAndRestoreStateContextNotRespondingException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// The serialization formatter calls this to rebuild the exception from stored
    /// SerializationInfo.
    /// </summary>
    protected BackupAndRestoreStateContextNotRespondingException(
        SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}

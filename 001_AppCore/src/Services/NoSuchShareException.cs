/*
 * Exception carrying only a message, plus the protected constructor used to rebuild it during
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace App.Core.Services;

[Serializable]
public class NoSuchShareException : Exception {
    public NoSuchShareException(string message) : base(message) { }

    protected NoSuchShareException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
}

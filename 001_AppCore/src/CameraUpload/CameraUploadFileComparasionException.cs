/*
 * Exception for a failed file comparison during camera upload, always with the same fixed message
 * and the underlying error as its inner exception.
 */
using System;

namespace App.Core.CameraUpload;

[Serializable]
public class CameraUploadFileComparasionException : Exception
{
    public CameraUploadFileComparasionException(Exception exception) : base("Failed to compare files", exception)
    {
    }

    /// <summary>
    /// Rebuilds the exception from serialized data by passing it to the base Exception.
    /// </summary>
    protected CameraUploadFileComparasionException(System.Runtime.Serialization.SerializationInfo serializationInfo, System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}

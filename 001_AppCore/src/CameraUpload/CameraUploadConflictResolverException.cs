/*
 * Exception raised when a camera-upload conflict cannot be resolved. It carries a fixed message
 * and wraps the causing exception as its inner exception.
 */
using System.Runtime.Serialization;

namespace App.Core.CameraUpload
{
    [Serializable]
    public class CameraUploadConflictResolverException : Exception
    {
        public CameraUploadConflictResolverException(Exception exception) : base("Failed to resolve conflict", exception)
        {
        }

        /// <summary>
        /// Deserialization constructor, so the serializable exception can be rebuilt from
        /// serialized data.
        /// </summary>
        protected CameraUploadConflictResolverException(SerializationInfo serializationInfo,
            StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}

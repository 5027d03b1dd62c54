#region

using System;
using System.Runtime.Serialization;

#endregion

namespace Sync.SyncEngine
{
    /// <summary>
    ///     This exception is raised by the PathMapping class
    /// </summary>
    [Serializable]
    public class PathMappingException : Exception
    {
        /// <summary>
        ///     This exception is raised by the PathMapping class
        /// </summary>
        /// <param name="apiPath">Path of the remote element to be remapped</param>
        /// <param name="localpath">Path of the local element to be remapped</param>
        /// <param name="direction">Direction of the remap</param>
        public PathMappingException(string apiPath, string localpath, MappingDirection direction)
        {
            // No message goes to the base, so Message holds the framework's default text.
            StoreData(apiPath, localpath, direction);
        }

        /// <summary>
        ///     This exception is raised by the PathMapping class
        /// </summary>
        /// <param name="apiPath">Path of the remote element to be remapped</param>
        /// <param name="localpath">Path of the local element to be remapped</param>
        /// <param name="direction">Direction of the remap</param>
        /// <param name="innerException">The exception raised by the caller</param>
        public PathMappingException(string apiPath, string localpath, MappingDirection direction,
            Exception innerException = null) : base("", innerException)
        {
            // An empty message goes to the base, so the paths are found only in Data.
            StoreData(apiPath, localpath, direction);
        }

        /// <summary>
        ///     This exception is raised by the PathMapping class
        /// </summary>
        /// <param name="apiPath">Path of the remote element to be remapped</param>
        /// <param name="localpath">Path of the local element to be remapped</param>
        /// <param name="direction">Direction of the remap</param>
        /// <param name="message">The message of the exception</param>
        public PathMappingException(string apiPath, string localpath, MappingDirection direction, string message = "") :
            base(message)
        {
            StoreData(apiPath, localpath, direction);
        }

        /// <summary>
        ///     This exception is raised by the PathMapping class
        /// </summary>
        /// <param name="apiPath">Path of the remote element to be remapped</param>
        /// <param name="localpath">Path of the local element to be remapped</param>
        /// <param name="direction">Direction of the remap</param>
        /// <param name="innerException">The exception raised by the caller</param>
        /// <param name="message">The message of the exception</param>
        public PathMappingException(string apiPath, string localpath, MappingDirection direction,
            Exception innerException = null, string message = "") : base(message, innerException)
        {
            StoreData(apiPath, localpath, direction);
        }

        /// <summary>
        ///     This exception is raised by the PathMapping class
        /// </summary>
        protected PathMappingException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(
            serializationInfo, streamingContext)
        {
        }

        /// <summary>
        /// Every constructor except the serialization one calls this, so a newly built instance
        /// always holds these three entries. Handlers read the paths from Data, since there are no
        /// properties for them.
        /// </summary>
        private void StoreData(string apiPath, string localPath, MappingDirection direction)
        {
            // Keys are matched by exact string, including case, so readers must use "apiPath",
            // "localPath" and "MappingDirection" as written. A null path is kept as a null value,
            // not skipped.
            Data["apiPath"] = apiPath;
            Data["localPath"] = localPath;
            // The value is kept as the enum, not as text, so readers cast it back to
            // MappingDirection.
            Data["MappingDirection"] = direction;
        }

        /// <summary>
        ///     Two possible value to show which path was not converted when this error is raised
        /// </summary>
        public enum MappingDirection
        {
            /// <summary>
            ///     Local to remote
            /// </summary>
            L2R,

            /// <summary>
            ///     Remote to local
            /// </summary>
            R2L
        }
    }
}

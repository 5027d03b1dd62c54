/*
 * Defines two serializable exception types for the backup-and-restore code, each with a fixed
 * message and a protected constructor for restoring it from serialization data.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace App.Core.BackupAndRestore
{
    [Serializable]
    public class BackupFeatureNotSupportedByApiException : Exception
    {
        public BackupFeatureNotSupportedByApiException() : base("The backup path could not be retrieved. See inner exception for details.")
        {
        }

        /// <summary>
        /// Lets binary serialization rebuild the exception from its stored fields.
        /// </summary>
        protected BackupFeatureNotSupportedByApiException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }

    [Serializable]
    public class NoBackupIdException : Exception
    {
        /// <summary>
        /// The caught exception becomes InnerException, so the storage failure's cause is kept.
        /// </summary>
        public NoBackupIdException(Exception exception) : base("The BackupId could not be retrieved from the storage. See inner exception for details.", exception)
        {
        }

        protected NoBackupIdException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}

/*
 * Exception that records a drive letter and a boolean flag in its Data dictionary under the keys
 * "DriveLetter" and "SavePassword", alongside the message and inner exception. The protected
 * constructor supports deserialization.
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace App.Core.WebDav.Configuration
{
    [Serializable]
    public class WebDavConfigurationFailedException : Exception
    {
        /// <summary>
        /// Leaves Data without those two keys, so readers must not assume they are present.
        /// </summary>
        public WebDavConfigurationFailedException() { }
        public WebDavConfigurationFailedException(string message, Exception inner, char driveLetter, bool savePassword)
            : base(message, inner)
        {
            Data["DriveLetter"] = driveLetter;
            Data["SavePassword"] = savePassword;
        }
        protected WebDavConfigurationFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }
}

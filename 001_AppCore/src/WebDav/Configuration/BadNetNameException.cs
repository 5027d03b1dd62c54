/*
 * Exception that keeps its cause as the inner exception and records the given user name in its
 * Data dictionary under the key "userName". The protected constructor rebuilds it from serialized
 * data.
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace App.Core.WebDav.Configuration
{
    [Serializable]
    public class BadNetNameException : Exception
    {
        public BadNetNameException(string message, Exception inner, string userName)
            : base(message, inner)
        {
            Data["userName"] = userName;
        }
        protected BadNetNameException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }
}

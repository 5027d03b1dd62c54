/*
 * Exception that stores the supplied user name in Data under "userName" next to the message and
 * inner exception. The protected constructor restores an instance from serialization info.
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace App.Core.WebDav.Configuration
{
    [Serializable]
    public class InvalidPasswordException : Exception
    {
        public InvalidPasswordException(string message, Exception inner, string userName)
            : base(message, inner)
        {
            Data["userName"] = userName;
        }
        protected InvalidPasswordException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }
}

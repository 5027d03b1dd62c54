/*
 * Exception that wraps an inner cause and puts the given user name into Data under the key
 * "userName", the same key its sibling exceptions use. The serialization constructor restores it.
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace App.Core.WebDav.Configuration
{
    [Serializable]
    public class WebDavDeletionFailedException : Exception
    {
        public WebDavDeletionFailedException(string message, Exception inner, string userName)
            : base(message, inner)
        {
            Data["userName"] = userName;
        }
        protected WebDavDeletionFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }
}

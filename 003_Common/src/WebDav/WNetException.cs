/*
 * Exception that carries a WNetError value and copies the entries of an optional dictionary into
 * its own Data collection, with a protected constructor for serialization.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace Common.WebDav
{
    [Serializable]
    public class WNetException : Exception
    {
        // Properties
        public WNetError Error { get; }

        // Methods
        public WNetException(string message, WNetError error, IDictionary data) : base(message)
        {
            Error = error;
            // A null dictionary is allowed: Error is already set and Data stays empty.
            if ( data == null )
            {
                return;
            }
            foreach ( var k in data.Keys )
            {
                // Uses the indexer rather than Add, so each key is set to the value the source
                // dictionary holds for it.
                Data[k] = data[k];
            }
        }

        protected WNetException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
            return;
        }
    }
}

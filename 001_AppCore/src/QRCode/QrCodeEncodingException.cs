/*
 * Defines a serializable exception with no message. Its protected constructor rebuilds an instance
 * from SerializationInfo during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace App.Core.QRCode
{
    [Serializable]
    public class QrCodeEncodingException : Exception
    {
        public QrCodeEncodingException()
        {
        }

        protected QrCodeEncodingException(
            SerializationInfo serializationInfo,
            StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}

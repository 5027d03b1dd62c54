/*
 * Narrows CryptException to a password-specific type; its constructor passes the CryptCode
 * straight through, so the base sets both the message and the code.
 */
namespace Crypt;

using System;
using System.Runtime.Serialization;

[Serializable()]
public class InvalidPasswordException : CryptException
{
    public InvalidPasswordException(CryptCode cryptErrorCode) : base(cryptErrorCode) { }

    protected InvalidPasswordException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }

}

/*
 * Defines an exception that carries a CryptCode and reports it through both a property and the
 * message text.
 */
namespace Crypt;

using System;
using System.Runtime.Serialization;

[Serializable()]
public class CryptException : Exception
{
    public CryptCode CryptErrorCode { get; }

    /// <summary>
    /// The message is the code's enum member name, as returned by Enum.GetName.
    /// </summary>
    public CryptException(CryptCode cryptErrorCode) : base(Enum.GetName(typeof(CryptCode), cryptErrorCode))
    {
        this.CryptErrorCode = cryptErrorCode;
    }

    protected CryptException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }

}

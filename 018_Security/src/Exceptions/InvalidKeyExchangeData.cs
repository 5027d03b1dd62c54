/*
 * Thrown by Crypto when the peer's key exchange data has the wrong byte length.
 */
namespace Security.Exceptions;

public class InvalidKeyExchangeData:Exception
{
	 public InvalidKeyExchangeData() { }
	 public InvalidKeyExchangeData(string message) : base(message) { }
}

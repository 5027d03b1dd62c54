/*
 * Thrown by Crypto when Encrypt or Decrypt runs before a session key exists.
 */
namespace Security.Exceptions;

public class CryptoSessionNotInitialized: Exception
{
	
}

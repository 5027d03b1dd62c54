/*
 * Sets up a session key through a key exchange run by a startup function the caller supplies, then
 * encrypts and decrypts strings with that key as hex text. WrapUxStartup must finish before
 * Encrypt or Decrypt, which otherwise throw CryptoSessionNotInitialized. The key lives in one
 * field that every later call shares, and each message carries its own nonce ahead of the
 * ciphertext.
 */
using Security.Adapter;
using Security.Exceptions;
using App.Core.HubCommunication.Security;
using Sodium;

namespace Security;

public class Crypto:ICrypto
{

	/// <summary>
	/// Stays null until WrapUxStartup succeeds; calling it again replaces the key.
	/// </summary>
	private byte[]? _sessionKey = null;
	
	private readonly IPublicKeyBox _publicKeyBox;
	private readonly IConvert _convert;

	private readonly IScalarMult _scalarMult;

	private readonly ISecretBox _secretBox;

	private readonly ISecurityCommandParameters _securityCommandParameters;


	public Crypto(IPublicKeyBox publicKeyBox, IConvert convert, IScalarMult scalarMult, ISecretBox secretBox,
		ISecurityCommandParameters securityCommandParameters)
	{
		_publicKeyBox = publicKeyBox;
		_convert = convert;
		_scalarMult = scalarMult;
		_secretBox = secretBox;
		_securityCommandParameters = securityCommandParameters;
	}
	
	public async Task WrapUxStartup(Func<string, Task<string>> uiStartFunction)
	{
		// The key pair is disposed when the method ends; only the derived session key is kept.
		using var keyPair = _publicKeyBox.GenerateKeyPair();
		
		var securityParameterString = _securityCommandParameters.SecurityParameterString(_convert.ToHexString(keyPair.PublicKey));

		// The startup function gets the parameter string and must return the peer's public key as
		// hex.
		var rawKeyExchangeDataOutput = await uiStartFunction(securityParameterString);
		var rawKeyExchangeData = _convert.FromHexString(rawKeyExchangeDataOutput);

		// Rejects a peer key of the wrong size before it reaches Mult.
		if(rawKeyExchangeData.Length != _scalarMult.Bytes)
			throw new InvalidKeyExchangeData($"Expected {_scalarMult.Bytes} bytes, but received {rawKeyExchangeData.Length}");
		
		_sessionKey = _scalarMult.Mult(keyPair.PrivateKey, rawKeyExchangeData);
	}

	public string Encrypt(string plainMessage)
	{
		AssertSessionKey();

		var nonce = _secretBox.GenerateNonce();
		var encryptedMessageBytes = _secretBox.Create(plainMessage, nonce, _sessionKey!);
 
		// Putting the nonce first lets Decrypt recover it: a 5-byte message becomes 24 + 5 + 16 =
		// 45 bytes, or 90 hex characters.
		var noncePlusEncrypted = nonce.Concat(encryptedMessageBytes).ToArray();
		return _convert.ToHexString(noncePlusEncrypted);
	}

	public string Decrypt(string encryptedMessage)
	{
		AssertSessionKey();

		var inBytes = _convert.FromHexString(encryptedMessage);
		
		// If the input is shorter than NonceLength bytes, this slice throws.
		var nonce = inBytes[.._secretBox.NonceLength];
		var message = inBytes[_secretBox.NonceLength..];
		
		var decrypted = _secretBox.Open(message, nonce, _sessionKey!);

		return System.Text.Encoding.UTF8.GetString(decrypted);
	}
	
	private void AssertSessionKey()
	{
		if (_sessionKey is null)
			throw new CryptoSessionNotInitialized();
	}
		
}

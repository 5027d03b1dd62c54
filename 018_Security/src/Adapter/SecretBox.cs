/*
 * Wraps Sodium's secret-key box behind ISecretBox, so Crypto can make nonces and seal and open
 * messages with the session key.
 */
using Sodium;

namespace Security.Adapter;

public interface ISecretBox
{
	int NonceLength { get; }
	byte[] GenerateNonce();
	byte[] Create(string message, byte[] nonce, byte[] key);
	byte[] Open(byte[] cipher, byte[] nonce, byte[] key);
}

public class SecretBoxAdapter: ISecretBox
{
	/// <summary>
	/// Fixed rather than read from Sodium; Decrypt splits incoming bytes at this offset, so it must
	/// equal the length that GenerateNonce returns.
	/// </summary>
	public int NonceLength => 24;

	public byte[] GenerateNonce()
	{
		return SecretBox.GenerateNonce();
	}

	public byte[] Create(string message, byte[] nonce, byte[] key)
	{
		return SecretBox.Create(message, nonce, key);
	}

	public byte[] Open(byte[] cipher, byte[] nonce, byte[] key)
	{
		return SecretBox.Open(cipher, nonce, key);
	}
}

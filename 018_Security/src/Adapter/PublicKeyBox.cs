/*
 * Exposes Sodium's generation of public-key box key pairs through an interface that can be
 * injected.
 */
using Sodium;

namespace Security.Adapter;

public interface IPublicKeyBox
{
	KeyPair GenerateKeyPair();
}

public class PublicKeyBoxAdapter : IPublicKeyBox
{
	public KeyPair GenerateKeyPair()
	{
		return PublicKeyBox.GenerateKeyPair();
	}
}

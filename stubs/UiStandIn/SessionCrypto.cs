// Stands in for the UI's side of the key exchange and message encryption that 018_Security's
// Crypto does for the app: the app passes "--key:<hex public key> --prefix:<prefix>", the UI
// answers "<prefix><hex public key>" on its standard output, and both sides use the raw X25519
// result as the secret-box key; a message is hex(24-byte nonce + secret box).
using Sodium;

namespace UiStandIn;

public class SessionCrypto
{
    private const int NonceLength = 24;
    private readonly byte[] _sessionKey;

    public string PublicKeyHex { get; }

    public SessionCrypto(string appPublicKeyHex)
    {
        var appPublicKey = Convert.FromHexString(appPublicKeyHex);
        if (appPublicKey.Length != ScalarMult.Bytes)
            throw new ArgumentException($"Expected a {ScalarMult.Bytes}-byte key from the app, got {appPublicKey.Length}");
        using var keyPair = PublicKeyBox.GenerateKeyPair();
        PublicKeyHex = Convert.ToHexString(keyPair.PublicKey);
        _sessionKey = ScalarMult.Mult(keyPair.PrivateKey, appPublicKey);
    }

    public string Encrypt(string plainMessage)
    {
        var nonce = SecretBox.GenerateNonce();
        return Convert.ToHexString(nonce.Concat(SecretBox.Create(plainMessage, nonce, _sessionKey)).ToArray());
    }

    public string Decrypt(string encryptedMessage)
    {
        var bytes = Convert.FromHexString(encryptedMessage);
        return System.Text.Encoding.UTF8.GetString(SecretBox.Open(bytes[NonceLength..], bytes[..NonceLength], _sessionKey));
    }
}

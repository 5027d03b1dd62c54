/*
 * Makes the app's secrets and their text form: new secrets are 32 random bytes, and
 * Base64AppSecretEncoder turns bytes into Base64 text and back.
 */
using System.Security.Cryptography;

namespace Common.AppCredentialManagement
{
    /// <summary>
    /// 32 random bytes from the system's cryptographic generator.
    /// </summary>
    public class AppSecretGenerator : IAppSecretGenerator
    {
        public byte[] NewAppSecret() => RandomNumberGenerator.GetBytes(32);
    }

    public class Base64AppSecretEncoder : IAppSecretEncoder
    {
        public string Encode(byte[] appSecret) => System.Convert.ToBase64String(appSecret);

        /// <summary>
        /// Throws FormatException for text that is not valid Base64.
        /// </summary>
        public byte[] Decode(string appSecret) => System.Convert.FromBase64String(appSecret);
    }
}

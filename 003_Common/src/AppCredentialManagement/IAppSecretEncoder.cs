/*
 * Converts secret bytes to a string form and back again.
 */
namespace Common.AppCredentialManagement
{
    public interface IAppSecretEncoder
    {
        string Encode(byte[] appSecret);
        byte[] Decode(string appSecret);
    }
}

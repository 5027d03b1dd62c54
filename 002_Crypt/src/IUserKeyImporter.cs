/*
 * Contract that rebuilds a user key from exported bytes and a password.
 */
namespace Crypt
{
    public interface IUserKeyImporter
    {
        UserKey ImportKeyPair(byte[] userKeyBytes, string password);
    }
}

/*
 * Contract that turns a user key and a password into exported bytes.
 */
namespace Crypt
{
    public interface IUserKeyExporter
    {
        byte[] Export(UserKey userKey, string password);
    }
}

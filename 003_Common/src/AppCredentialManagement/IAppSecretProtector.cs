/*
 * Protects secret bytes and reverses that protection on previously protected bytes.
 */
namespace Common.AppCredentialManagement
{
    public interface IAppSecretProtector
    {
        byte[] Protect(byte[] secret);
        byte[] Unprotect(byte[] protectedSecret);
    }
}

/*
 * Declares producing a new application secret as a byte array.
 */
namespace Common.AppCredentialManagement
{
    public interface IAppSecretGenerator
    {
        byte[] NewAppSecret();
    }
}

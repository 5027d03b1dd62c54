/*
 * One parameterless void Handle call.
 */
namespace App.Core.Services
{
    public interface IAppCredentialCorruptionHandler
    {
        void Handle();
    }
}

/*
 * One parameterless void Notify call.
 */
namespace App.Core.Services
{
    public interface IAppCredentialCorruptionNotificator
    {
        void Notify();
    }
}

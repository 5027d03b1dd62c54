/*
 * Lets API code raise a logout with a reason, or signal an untrusted SSL certificate.
 */
namespace Core.API
{
    public interface IApiServiceEventManager
    {
        void RaiseLogout(string logoutReason);
        void RaiseSslUntrustedError();
    }
}

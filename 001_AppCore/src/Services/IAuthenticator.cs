/*
 * A single awaitable, parameterless authentication call.
 */
namespace App.Core.Services
{
    public interface IAuthenticator
    {
        Task PerformAuthentication();
    }
}

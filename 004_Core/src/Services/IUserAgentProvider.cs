/*
 * Supplies a user-agent string.
 */
namespace Core.Services
{
    public interface IUserAgentProvider
    {
        string GetUserAgent();
    }
}

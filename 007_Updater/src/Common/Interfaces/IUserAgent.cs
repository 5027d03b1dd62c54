/*
 * Returns the user agent string as plain text.
 */
namespace Updater.Common.Interfaces
{
    public interface IUserAgent
    {
        string GetUserAgentString();
    }
}

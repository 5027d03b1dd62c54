/*
 * Checks a single URL string and answers true or false.
 */
namespace Updater.App.Services
{
    public interface IWhitelistUrlValidator
    {
        bool CheckUrl(string url);
    }
}

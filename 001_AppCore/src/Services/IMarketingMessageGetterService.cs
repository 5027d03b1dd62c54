/*
 * Awaits a string with no input.
 */
namespace App.Core.Services
{
    public interface IMarketingMessageGetterService
    {
        Task<string> GetConfigFromServer();
    }
}

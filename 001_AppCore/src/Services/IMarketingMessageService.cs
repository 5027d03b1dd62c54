/*
 * A single awaitable parameterless call.
 */
namespace App.Core.Services
{
    public interface IMarketingMessageService
    {
        Task ShowMessages();
    }
}

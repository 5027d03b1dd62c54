/*
 * Awaits a MarketingMessage list with no input.
 */
using App.Core.Models;

namespace App.Core.Services
{
    public interface IMarketingMessageParserService
    {
        Task<List<MarketingMessage>> GetMessageList();
    }
}

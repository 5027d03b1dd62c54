/*
 * Takes a MarketingMessage list and returns a list of the same type.
 */
using App.Core.Models;

namespace App.Core.Services
{
    public interface IMarketingMessageFilter
    {
        List<MarketingMessage> Filter(List<MarketingMessage> notifications);
    }
}

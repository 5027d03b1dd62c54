/*
 * Whitelist that matches nothing: Contains returns false for every entry.
 */
using Common.Infrastructure;

namespace Sync.Services
{
    [NoIocRegistrationRequired]
    public class EmptyFilterWhitelist : IFilterWhitelist
    {
        public bool Contains(string entry)
        {
            return false;
        }
    }
}

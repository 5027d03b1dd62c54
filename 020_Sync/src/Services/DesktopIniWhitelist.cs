/*
 * Whitelist holding only the exact, case-sensitive name desktop.ini; the one-entry array is
 * rebuilt on each access.
 */
using Common.Infrastructure;
using System.Linq;

namespace Sync.Services
{
    public class DesktopIniWhitelist : IFilterWhitelist
    {
        private static string[] WhitelistedEntries => new[]
        {
            "desktop.ini",
        };
        public bool Contains(string entry)
        {
            return WhitelistedEntries.Contains(entry);
        }
    }
}

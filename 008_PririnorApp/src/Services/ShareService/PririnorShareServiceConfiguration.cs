/*
 * Default share settings: a 30-day lifetime in seconds (30 × 86,400 = 2,592,000), at most 5
 * downloads, and not writable.
 */
using Common.Services.ShareService;

namespace Pririnor.App.Services.ShareService
{
    public class PririnorShareServiceConfiguration : IShareServiceConfiguration
    {
        public long? DefaultTTL => (long)TimeSpan.FromDays(30).TotalSeconds;

        public long? DefaultMaxDownloads => 5;

        public bool DefaultWritable => false;
    }
}

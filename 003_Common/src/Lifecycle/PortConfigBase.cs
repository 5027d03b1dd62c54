/*
 * Base port configuration with two disjoint ranges: hub ports 1025–24574 and sync ports
 * 24576–49149. The virtual range properties read 0 unless a subclass overrides them.
 */
using Common.Adapter;
using Common.Services.AppService;

namespace Common.Lifecycle
{
    public abstract class PortConfigBase : IPortConfig
    {
        protected const int MinUsableHubPort = 1025;
        protected const int MaxUsableHubPort = 24574;
        protected const int MinUsableSyncPort = 24576;
        protected const int MaxUsableSyncPort = 49149;
        
        public virtual int MinHubPort { get; }
        public virtual int MaxHubPort { get; }
        public virtual int MinSyncPort { get; }
        public virtual int MaxSyncPort { get; }
    }
}

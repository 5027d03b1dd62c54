/*
 * Supplies the sync port range, 36862 to 49149, to the base.
 */
using Common.Lifecycle;

namespace Pririnor.Sync;

public class PortConfig: PortConfigBase
{
    public override int MinSyncPort => 36862;
    public override int MaxSyncPort => 49149; // 0xBFFD;
}

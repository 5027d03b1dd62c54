/*
 * Fixes the lowest hub and sync ports for this app, while the highest ports come from the base
 * class's MaxUsableHubPort and MaxUsableSyncPort.
 */
using Common.Lifecycle;


namespace Pririnor.App
{
  public class PortConfig : PortConfigBase
  {
    public override int MinHubPort { get { return 12799; } }
    public override int MaxHubPort { get { return MaxUsableHubPort; } }
        
    public override int MinSyncPort { get { return 36862; } }
    public override int MaxSyncPort { get { return MaxUsableSyncPort; } }
   
  }
}

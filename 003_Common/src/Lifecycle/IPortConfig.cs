namespace Common.Lifecycle
{
    /// <summary>
    /// Port range bounds, one min and max pair for the hub and one for sync.
    /// </summary>
    public interface IPortConfig
    {
        int MinHubPort { get; }
        int MaxHubPort { get; }
        int MinSyncPort { get; }
        int MaxSyncPort { get; }
    }
}

namespace Common.Services.ShareService
{
    /// <summary>
    /// Share defaults; TTL and max downloads are nullable, writable is not.
    /// </summary>
    public interface IShareServiceConfiguration
    {
        long? DefaultTTL { get; }
        long? DefaultMaxDownloads { get; }
        bool DefaultWritable { get; }
    }
}

namespace Sync.Services.ChunkSizeProvider;

/// <summary>
/// The chunk size document the web service serves, in megabytes.
/// </summary>
public class ChunkSizeInfo
{
    public long Size { get; set; }
}

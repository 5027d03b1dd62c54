namespace Core.Services;

/// <summary>
/// A fixed transfer chunk of 5 MB (5 * 1024 * 1024 bytes).
/// </summary>
public class DefaultChunkSizeProvider : IChunkSizeProvider
{
    public long GetChunkSize() => 5 * 1024 * 1024;
}

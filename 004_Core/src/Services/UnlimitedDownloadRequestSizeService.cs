namespace Core.Services;

/// <summary>
/// Downloads without a rate limit: every request asks for one transfer chunk and never pauses.
/// </summary>
public class UnlimitedDownloadRequestSizeService(IChunkSizeProvider chunkSizeProvider) : IDownloadRequestSizeService
{
    public WebRequestLimitation GetAllowedDownloadRequestSize() =>
        new() { RequestSize = chunkSizeProvider.GetChunkSize(), PauseMilliseconds = 0 };

    public void UpdateDownloadedBytes(long length) { }

    public bool ShouldPerformPause(long milliseconds) => false;
}

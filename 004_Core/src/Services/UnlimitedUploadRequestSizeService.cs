namespace Core.Services;

/// <summary>
/// Uploads without a rate limit: every request carries one transfer chunk and never pauses.
/// </summary>
public class UnlimitedUploadRequestSizeService(IChunkSizeProvider chunkSizeProvider) : IUploadRequestSizeService
{
    public WebRequestLimitation GetAllowedUploadRequestSize() =>
        new() { RequestSize = chunkSizeProvider.GetChunkSize(), PauseMilliseconds = 0 };

    public void UpdateUploadedBytes(long length) { }

    public bool ShouldPerformPause(long milliseconds) => false;
}

/*
 * Returns the allowed download request size, takes downloaded byte counts, and answers whether to
 * pause for a given time.
 */
namespace Core.Services
{
    public interface IDownloadRequestSizeService
    {
        WebRequestLimitation GetAllowedDownloadRequestSize();
        void UpdateDownloadedBytes(long length);
        bool ShouldPerformPause(long milliseconds);
    }
}

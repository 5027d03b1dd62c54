/*
 * Returns the allowed upload request size, takes uploaded byte counts, and answers whether to
 * pause for a given time.
 */
namespace Core.Services
{
    public interface IUploadRequestSizeService
    {
        WebRequestLimitation GetAllowedUploadRequestSize();
        void UpdateUploadedBytes(long length);
        bool ShouldPerformPause(long milliseconds);
    }
}

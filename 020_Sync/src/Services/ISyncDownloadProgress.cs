using Core.Services;

namespace Sync.Services
{
    /// <summary>
    /// Download progress of the sync process, forwarded to the sync events.
    /// </summary>
    public interface ISyncDownloadProgress : IDownloadProgress
    {
    }
}

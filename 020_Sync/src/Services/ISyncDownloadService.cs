using Core.Services;

namespace Sync.Services
{
    /// <summary>
    /// The download service of the sync process, resolved apart from other download services so that
    /// it reports through the sync progress.
    /// </summary>
    public interface ISyncDownloadService : IDownloadService
    {
    }
}

using Core.Services;

namespace Sync.Services
{
    /// <summary>
    /// The upload service of the sync process, resolved apart from other upload services so that it
    /// reports through the sync progress.
    /// </summary>
    public interface ISyncUploadService : IUploadService
    {
    }
}

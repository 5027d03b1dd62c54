using Core.Services;

namespace Sync.Services
{
    /// <summary>
    /// Upload progress of the sync process, forwarded to the sync events.
    /// </summary>
    public interface ISyncUploadProgress : IUploadProgress
    {
    }
}

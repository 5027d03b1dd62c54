using Common.DB.Models;

namespace Sync.Services;

/// <summary>
/// Gets local paths without any state of a running sync.
/// </summary>
public interface ISyncIndependentLocalPathService
{
    /// <summary>
    /// Gets the 'Full local path' of the LocalMember with given id.
    /// </summary>
    /// <param name="id">Id of the LocalMember which path is requested. It may be null (temporarily? e.g. for synced multifolders).</param>
    /// <returns>Returns the 'Full local path' of the LocalMember with given id, or null if not found.</returns>
    string GetLocalPath(long? id);
}

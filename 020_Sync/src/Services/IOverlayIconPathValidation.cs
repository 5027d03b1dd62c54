/*
 * Path-based checks for the overlay icon: whether to show it, whether a sync error exists, and
 * whether the path is to sync.
 */
namespace Sync.Services;

public interface IOverlayIconPathValidation
{
    bool ShouldShowOverlayIcon(string fullPath);

    bool SyncErrorForFileExists(string fullLocalPath);

    bool IsToSync(string fullLocalPath);
}

/*
 * Returns whether a conflict was handled for a folder, its local path and a subscription.
 */
namespace Sync.Services;

public interface IConflictOnPresync
{
    bool Handled(Common.DB.Models.LocalMember currentFolder, string localPath, Common.DB.Models.Subscription subscription);
}

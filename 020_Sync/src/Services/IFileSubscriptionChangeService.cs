/*
 * Handles a subscription type change for a file, given its parent, its path and a safety folder
 * path.
 */
using Common.DB.Models;

namespace Sync.Services;

public interface IFileSubscriptionChangeService
{
    void HandleSubscriptionTypeChangeOfFile(IReadonlyLocalMember changedFile, IReadonlyLocalMember parent, string filePath, string safetyFolderPath);
}

/*
 * Reports, for a full local path, whether the member is to be synced and whether it failed.
 */
namespace Sync.Services;

public interface IMemberSyncStatusAnalyzer
{
    public bool IsMemberToSync(string fullLocalPath);
    public bool IsMemberFailed(string fullLocalPath);
}

/*
 * Offers two cancellable steps over all member hashes: preparing and updating them.
 */
namespace Sync.SyncEngine;

public interface IMemberHashUpdaterFacade
{
    void PrepareAllMemberHashes(CancellationToken ct);

    void UpdateAllMemberHashes(CancellationToken ct);
}

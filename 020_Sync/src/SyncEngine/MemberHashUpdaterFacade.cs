/*
 * Runs the injected updater's member hash steps in two fixed sequences, a full preparation pass
 * and a shorter update pass. Both update local hashes before cloud hashes and check the token
 * between the two, so a cancel during the local step stops the cloud step from starting.
 */
using System.Threading;
using Common.Logging;

namespace Sync.SyncEngine;

public class MemberHashUpdaterFacade : IMemberHashUpdaterFacade
{
    private readonly IMemberHashesUpdater _memberHashesUpdater;

    public MemberHashUpdaterFacade(IMemberHashesUpdater memberHashesUpdater)
    {
        _memberHashesUpdater = memberHashesUpdater;
    }

    /// <summary>
    /// The full pass adds PrepareChashes before the local update and, after the cloud update,
    /// invalidates the local member tree for pending L2R rename moves.
    /// </summary>
    public void PrepareAllMemberHashes(CancellationToken ct)
    {
        _memberHashesUpdater.PrepareChashes();
        _memberHashesUpdater.UpdateLocalMemberHashes(ct);
        ct.ThrowIfCancellationRequested();
        _memberHashesUpdater.UpdateCloudMemberHashes();
        _memberHashesUpdater.InvalidateLocalMemberTreeForPendingL2RRenameMoves();
    }

    public void UpdateAllMemberHashes(CancellationToken ct)
    {
        _memberHashesUpdater.UpdateLocalMemberHashes(ct);
        ct.ThrowIfCancellationRequested();
        _memberHashesUpdater.UpdateCloudMemberHashes();
    }
}

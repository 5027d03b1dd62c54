using System.Threading;

namespace Sync.SyncEngine;

/// <summary>
/// Updates the hashes of cloud and local members.
/// </summary>
public interface IMemberHashesUpdater
{
    /// <summary>
    /// Updates the cloud member hashes. Unlike the local update, it takes no cancellation token.
    /// </summary>
    void UpdateCloudMemberHashes();

    /// <summary>
    /// May be cancelled while it walks the local tree.
    /// </summary>
    void UpdateLocalMemberHashes(CancellationToken ct);

    /// <summary>
    /// CHash preparation before the ApiMemberHashUpdateSuperVisor enters long-running, 
    /// server-side hash evaluation to ensure balanced decisions.
    /// </summary>
    void PrepareChashes();

    /// <summary>
    /// /!\ This method has been abondoned, but we keep it for future use /!\ <br/>
    /// Method use to invalidate L2R renames and moves tree to avoid to create it twice 
    /// once for rename/move and once for create when synced and True Up a fresh client  
    /// <para> /!\ For this method comparing with ClassicSync /!\ </para>
    /// The Fonction <see cref="ClassicSync.Core.MemberTreeEnumerationStrategy.InvalidateSubTreeHashesRenameMovedMembers()"/>
    ///  enumerate all local members children recursively and invalidat the Hashes. 
    /// <para> The function has been adapted and use chile recursivvity to enumerate the local members tree. </para>
    /// </summary>
    void InvalidateLocalMemberTreeForPendingL2RRenameMoves();
}

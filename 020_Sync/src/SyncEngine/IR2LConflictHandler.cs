using Common.DB.Models;
using Sync.Persistence;
using System.Linq;
using System.Threading.Tasks;

namespace Sync.SyncEngine
{
    /// <summary>
    /// In the new SynClient version, we do not differ between Conflicting/Resolving and Syncing, 
    /// so the R2L conflict handling is no longer needed.
    /// It is still used in Classic Sync, so it can not be removed from there, but for all Synthetic Sync
    /// FunckRuns, this interface is not injectable.
    /// </summary>
    public interface IR2LConflictHandler
    {
        /// <summary>
        /// Handles any action required for R2L creation when paths are conflicting
        /// </summary>
        /// <param name="newParentLocalMemberId"></param>
        /// <param name="apiMember"></param>
        /// <param name="cancellationToken"></param>
        Task<bool> HandleR2LCreateFile(long newParentLocalMemberId, ApiMember apiMember, CancellationToken cancellationToken);

        /// <summary>
        /// Handles a remote folder create that conflicts with a local path. Returns whether the
        /// create may proceed.
        /// </summary>
        Task<bool> HandleR2LCreateFolder(long newParentLocalMemberId, ApiMember apiMember);

        /// <summary>
        /// Handles any action required for R2L Rename and/or Move when paths are conflicting
        /// </summary>
        /// <param name="newParentLocalMemberId"></param>
        /// <param name="apiMember"></param>
        void HandleR2LRenameMove(long newParentLocalMemberId, ApiMember apiMember);
    }
}

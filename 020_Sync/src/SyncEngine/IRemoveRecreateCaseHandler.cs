using System.Threading;
using Core.Models;

namespace Sync.SyncEngine
{
    /// <summary>
    /// Demands the key in VersionHistory for remove entries.
    /// This key can be used to recognize Remove,Crate Case witch should be treated as Modified.
    /// In future tehre should be a key lik itemVersionGUID filled and transferread by WebSockets
    /// and API instad of versionGUID.
    /// 
    /// </summary>
    public interface IRemoveRecreateCaseHandler
    {
        /// <summary>
        /// Treats a remove that is followed by a recreate as a modify. This changes the analysis
        /// result in place.
        /// </summary>
        void HandleRemoveWithRecreate(ChangeSetAnalysisResult changeSetAnalysisResultList, IFastChangesetCache fastChangesetCache, CancellationToken token);
    }
}

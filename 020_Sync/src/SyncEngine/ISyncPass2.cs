/*
 * Runs the second sync pass for a local member under its parent, within a sync session, with its
 * local path and a cancellation token.
 */
using Common.DB.Models;
using Common.Enumerations;
using Sync.Synchronization.SyncEngine;
using System.Threading.Tasks;

namespace Sync.SyncEngine
{
    public interface ISyncPass2
    {
        /// <summary>
        /// Doing the second sync pass
        /// </summary>
        Task DoSyncPass2(ISyncSession syncSession, CancellationToken ct, LocalMember parentLocalMember, LocalMember localMember, string localMemberPath);
    }

}

/*
 * Contract that pairs an async disconnection check, which needs a sync session, with synchronous
 * removal, and adds async marking and unmarking of an API path as a multifolder.
 */
using Sync.Synchronization.SyncEngine;
using System.Threading.Tasks;
using MultifolderFeature.Common.Model;

namespace MultifolderFeature.Sync.Persistence
{
    public interface IMultifolderRemoteConnection
    {
        public Task<bool> IsDisconnected(IMultifolder multifolder, ISyncSession syncSession);
        public void Remove(IMultifolder multifolder);
        Task MarkAsMultifolder(string apiPath);
        Task UnmarkAsMultifolder(string apiPath);
    }
}

using Sync.Synchronization.SyncEngine;
using System.Threading.Tasks;

namespace MultifolderFeature.Sync.Persistence
{
    ///  <summary>
    /// Represents a connection between the local user and the server for a multifolder.
    ///  </summary>
    public interface IMultifolderConnection
    {
        /// <summary>
        /// Sets up a multifolder; Ensure then checks that it is still connected within a running
        /// sync session.
        /// </summary>
        public Task InitializeMultifolder();

        public Task Ensure(ISyncSession syncSession);
    }
}

/*
 * After a pid rebuild, copies the remote pid onto the local member and clears the cloud record's
 * hash. It then saves both through the data store and completes synchronously.
 */
using System.Threading.Tasks;
using Sync.Persistence;
using Sync.Synchronization;

namespace Sync.SyncTemplates.Plain
{
    public class HandlePlainPidRebuildStrategy : IHandlePidRebuildStrategy
    {
        private readonly ISyncDataStore syncDataStore;

        public HandlePlainPidRebuildStrategy(ISyncDataStore syncDataStore)
        {
            this.syncDataStore = syncDataStore;
        }

        public Task HandlePidRebuild(SyncPassWorkItem item)
        {
            item.LocalMember.Pid = item.ApiMember.Pid;
            item.CloudMember.Chash = null;
            syncDataStore.R2LUpdatePlainMemberAfterPidRebuild(item.LocalMember, (item.CloudMember));

            return Task.FromResult(0);
        }
    }
}

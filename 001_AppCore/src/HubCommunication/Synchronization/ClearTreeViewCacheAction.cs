/*
 * Clears the shared tree view cache when the UI asks; the work is synchronous, so Execute returns
 * an already completed task and sends no reply.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.Synchronization
{
    public class ClearTreeViewCacheAction : IHubAction
    {
        private readonly ITreeViewCache _treeViewCache;

        public ClearTreeViewCacheAction(ITreeViewCache treeViewCache)
        {
            _treeViewCache = treeViewCache;
        }

        public Task Execute(HubActionChannel channel)
        {
            _treeViewCache.Clear();
            return Task.CompletedTask;
        }
    }
}

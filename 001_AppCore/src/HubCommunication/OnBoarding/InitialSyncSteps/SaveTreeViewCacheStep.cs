/*
 * Persists the tree view cache before root nodes are set. Without selective sync, the cache is
 * cleared first, so an empty cache is saved.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.Synchronization;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps;

public class SaveTreeViewCacheStep : IInitialSyncStep
{
    private readonly ITreeViewCache _treeViewCache;

    public SaveTreeViewCacheStep(ITreeViewCache treeViewCache)
    {
        _treeViewCache = treeViewCache;
    }
    
    public async Task Execute(InitialSyncContext context)
    {
        if (!context.IsSelectiveSyncActive)
        {
            _treeViewCache.Clear();
        }
        
        // This saved state is what MoveValidateSyncFolderStep restores through ResetToSavedCache.
        _treeViewCache.SaveCache();
        await context.Factory.CreateSetRootNodesIfNeededStep().Execute(context);
    }
}

/*
 * Fills the context's selective-sync tree when selective sync is not active, then continues with
 * the resync check. The tree builder produces either the team-folder variant or the plain
 * initial-sync tree. The mapper turns that tree into one root TreeViewNode without errors.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Core.HubCommunication.Synchronization.FileTree;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps;

public class SetRootNodesIfNeededStep : IInitialSyncStep
{
    private readonly ITreeBuilder _treeBuilder;
    private readonly ITreeViewNodeMapper _mapper;

    public SetRootNodesIfNeededStep(ITreeBuilder treeBuilder, ITreeViewNodeMapper mapper)
    {
        _treeBuilder = treeBuilder;
        _mapper = mapper;
    }
    
    public async Task Execute(InitialSyncContext context)
    {
        // With selective sync active, the existing nodes are kept untouched.
        if (!context.IsSelectiveSyncActive)
        {
            if (context.IsTeamFolderSyncEnabled)
            {
                context.ReplaceSelectiveSyncNodes(await TeamFolderTree());
            }
            else if (!context.IsTeamFolderSyncEnabled)
            {
                context.ReplaceSelectiveSyncNodes(await NonTeamFolderTree());
            }
        }
        
        await context.Factory.CreateCheckForReSyncStep().Execute(context);
    }

    private async Task<List<TreeViewNode>> NonTeamFolderTree()
    {
        var tree = await _treeBuilder.BuildInitialSyncTree();
        // The whole tree is wrapped in a one-element list, so the context receives exactly one
        // root node here.
        return new List<TreeViewNode>() { _mapper.MapTreeWithoutErrors(tree) };
    }

    private async Task<List<TreeViewNode>> TeamFolderTree()
    {
        var tree = await _treeBuilder.BuildInitialSyncTreeWithTeamFolderSyncEnabled();
        return new List<TreeViewNode>() { _mapper.MapTreeWithoutErrors(tree) };
    }
}

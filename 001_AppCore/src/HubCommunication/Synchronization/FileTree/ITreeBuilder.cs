/*
 * Four parameterless asynchronous builders, each yielding a SelectiveSyncTree.
 */
namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public interface ITreeBuilder
    {
        Task<SelectiveSyncTree> BuildTree();

        Task<SelectiveSyncTree> BuildInitialSyncTree();

        Task<SelectiveSyncTree> BuildInitialSyncTreeWithTeamFolderSyncEnabled();

        Task<SelectiveSyncTree> BuildTreeWithOnlyAlias();
    }
}

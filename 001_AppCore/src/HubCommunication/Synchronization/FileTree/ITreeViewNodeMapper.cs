/*
 * Maps a single SelectiveSyncNode or a whole SelectiveSyncTree to a TreeViewNode. MapTree also
 * takes sync errors keyed by string, while MapTreeWithoutErrors takes none.
 */
using Core.Sync;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public interface ITreeViewNodeMapper
    {
        TreeViewNode Map(SelectiveSyncNode node);

        TreeViewNode MapTreeWithoutErrors(SelectiveSyncTree syncTree);

        TreeViewNode MapTree(SelectiveSyncTree syncTree, Dictionary<string, SyncErrorItem> errorDict);
    }
}

/*
 * Child nodes come back synchronously for a parent node. The root node and on-demand nodes are
 * awaited, and on-demand nodes are looked up by a long parent id and a pid.
 */
namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public interface ISelectiveSyncNodeProvider
    {
        List<SelectiveSyncNode> GetChildNodes(SelectiveSyncNode parentNode);

        Task<SelectiveSyncNode> GetRootNode();

        Task<List<SelectiveSyncNode>> GetOnDemandNodes(long parentId, string pid);
    }
}

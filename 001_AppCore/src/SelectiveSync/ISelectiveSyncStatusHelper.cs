/*
 * Sets selective sync state either from a flag plus a TreeViewNode list or from the sync side, and
 * filters a node sequence into a list.
 */
using Hub.Common.MessageData;

namespace App.Core.SelectiveSync
{
    public interface ISelectiveSyncStatusHelper
    {
        void SetSelectiveSyncStateWithSubscriptions(
            bool isSelectiveSyncActive,
            IReadOnlyList<TreeViewNode> nodes);

        void SetSelectiveSyncStateFromSync();

        List<TreeViewNode> FilterOutMultifolder(IEnumerable<TreeViewNode> nodes);
    }
}

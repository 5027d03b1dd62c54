/*
 * Contract for a refreshable cache that exposes its root strings as a list and its sync folders as
 * an enumerable.
 */
using System.Collections.Generic;
using Core.Sync;

namespace MultifolderFeature.Sync
{
    public interface IMultifolderRootCache
    {
        void Refresh();
        IList<string> GetRoots();
        IEnumerable<ISyncFolder> GetSyncFolders();
    }
}

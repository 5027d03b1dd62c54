/*
 * Keeps the multifolder root folders in memory as sync folders built from the stored root paths.
 * The list is loaded on the first read or on an explicit Refresh, and it stays unchanged until
 * Refresh is called again.
 */
using Core.Sync;
using MultifolderFeature.Common.DataAccess;
using MultifolderFeature.Common.Model;
using System.Collections.Generic;
using System.Linq;

namespace MultifolderFeature.Sync;

public class MultifolderRootCache : IMultifolderRootCache
{
    IList<ISyncFolder> _roots;
    /// <summary>
    /// Stays false until the first Refresh, which GetSyncFolders triggers lazily.
    /// </summary>
    bool _isInitialized;
    readonly IMultifolderReadonlyDataAccessFactory _multifolderDataAccess;
    readonly IMultifolderPathItemFactory _multifolderPathItemFactory;

    public MultifolderRootCache(IMultifolderReadonlyDataAccessFactory multifolderDataAccess, IMultifolderPathItemFactory multifolderPathItemFactory)
    {
        _multifolderDataAccess = multifolderDataAccess;
        _multifolderPathItemFactory = multifolderPathItemFactory;
        _roots = new List<ISyncFolder>();
    }

    public void Refresh()
    {
        // The flag is set before the query runs, so if the query throws, later reads return the
        // previous list (empty at first) and do not retry the load.
        _isInitialized = true;
        var syncFolders = _multifolderDataAccess.MultifolderRootPaths().Execute().Select(item => _multifolderPathItemFactory.CreateByPath(item));
        // ToList materializes the projection, so later reads do not re-run the query or call the
        // factory again.
        _roots = syncFolders.ToList();
    }

    /// <summary>
    /// Projects each cached folder to its SyncFolderPath; for example, two cached roots give a list
    /// of their two paths.
    /// </summary>
    public IList<string> GetRoots()
    {
        return GetSyncFolders().Select(item => item.SyncFolderPath).ToList();
    }

    public IEnumerable<ISyncFolder> GetSyncFolders()
    {
        if (!_isInitialized)
        {
            Refresh();
        }
        return _roots;
    }
}

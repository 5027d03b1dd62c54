/*
 * Maps a source path to its safety folder path. It passes the source's file name, the Id of the
 * current sync data store's local root, and the source's directory name to the master safety name
 * service.
 */
using Core.MultifolderInterfaces;
using Core.Services;
using Common.Adapter;
using Common.DB.Models.BaseModels;
using Sync.Services;

namespace MultifolderFeature.Sync.Sync
{
    public class MultifolderSafetyName : IMultifolderSafetyName
    {
        private readonly IMasterSafetyNameService _masterSafetyNameService;
        private readonly MultifolderFeature.Sync.Persistence.ISyncDataStoreProvider _syncDataStoreProvider;
        private readonly IPath _path;

        public MultifolderSafetyName(IMasterSafetyNameService masterSafetyNameService,
            MultifolderFeature.Sync.Persistence.ISyncDataStoreProvider syncDataStoreProvider, IPath path)
        {
            _masterSafetyNameService = masterSafetyNameService;
            _syncDataStoreProvider = syncDataStoreProvider;
            _path = path;
        }

        public string Path(string source)
        {
            // The local root Id is read on every call, so the result depends on which sync data
            // store is current at that moment.
            return _masterSafetyNameService.GetSafetyFolderPath(_path.GetFileName(source), _syncDataStoreProvider.GetSyncDataStore().GetLocalRoot().Id, _path.GetDirectoryName(source));
        }
    }
}

/*
 * A container id is recorded by creating an empty file named after it in a "CryptMoveMemory"
 * folder under the user's local app data folder. IsMovedContainer treats an encrypted name as
 * moved in two cases. Either its marker file exists, or some sync data store holds a checked crypt
 * container with that name whose local root directory is gone. Add and MemoryFileExists build the
 * same path, so an id passed to Add is found by the later check. Clean deletes the whole marker
 * folder.
 */
using System.Linq;
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Common.Services.PathProvider;
using Core.MultifolderInterfaces;
using Core.Services;
using Sync.Persistence.SDSManagement;
using Sync.Services;

namespace MultifolderFeature.Sync.Sync
{
    //keeps track of moved containers in a file
    public class ContainerMovedMemory : IContainerMovedMemory
    {
        private readonly ILocalAppDataUserAccountFolderPathProvider _localAppDataUserAccountFolderPathProvider;
        private readonly ISafeIoService _safeIoService;
        private readonly ISyncDataStoreContainer _syncDataStoreContainer;
        private readonly ILocalPathService _localPathService;
        private readonly IPath _path;

        public ContainerMovedMemory(ILocalAppDataUserAccountFolderPathProvider localAppDataUserAccountFolderPathProvider,
            ISafeIoService safeIoService, ISyncDataStoreContainer syncDataStoreContainer,
            ILocalPathService localPathService, IPath path)
        {
            _localAppDataUserAccountFolderPathProvider = localAppDataUserAccountFolderPathProvider;
            _safeIoService = safeIoService;
            _syncDataStoreContainer = syncDataStoreContainer;
            _localPathService = localPathService;
            _path = path;
        }

        public void Add(string id)
        {
            var path = _path.Combine(
                _localAppDataUserAccountFolderPathProvider.FolderPath,
                "CryptMoveMemory");

            if (!_safeIoService.DirectoryExists((path)))
            {
                _safeIoService.EnsureDirectory(path);
            }

            // The file's presence is the only information stored, so its content stays empty.
            _safeIoService.CreateFile(_path.Combine(path, id));
        }

        public bool IsMovedContainer(string encryptedName)
        {
            // The marker file is checked first, and the stores are scanned only when no marker
            // exists.
            return MemoryFileExists(encryptedName) || WasMovedFromOtherSyncContext(encryptedName);
        }

        private bool MemoryFileExists(string id)
        {
            return _safeIoService.FileExists(_path.Combine(_localAppDataUserAccountFolderPathProvider.FolderPath,
                "CryptMoveMemory", id));
        }

        private bool WasMovedFromOtherSyncContext(string encryptedName)
        {
            return _syncDataStoreContainer.ExecuteOnAllStores(sds =>
                {
                    var crypt = sds.GetCryptContainers()
                            .FirstOrDefault(c => c.EncryptedName.Equals(encryptedName));
                    if (crypt == null)
                    {
                        return false;
                    }

                    // Unchecked subscriptions never count as moved, even if their folder is
                    // missing.
                    if (crypt.SubscriptionType == SubscriptionType.Unchecked)
                    {
                        return false;
                    }

                    var localRoot = _localPathService.GetLocalPath(crypt, sds);
                    // A checked container whose local root directory no longer exists counts as
                    // moved. One such store is enough for the method to return true.
                    return !_safeIoService.DirectoryExists(localRoot);
                }).Any(res => res);
        }

        public void Clean()
        {
            var path = _path.Combine(
                _localAppDataUserAccountFolderPathProvider.FolderPath,
                "CryptMoveMemory");

            if (_safeIoService.DirectoryExists(path))
            {
                // The folder is deleted recursively, so every recorded id is forgotten at once.
                _safeIoService.DeleteFolder(path, true);
            }
        }
    }
}

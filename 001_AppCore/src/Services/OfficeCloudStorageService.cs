/*
 * Registers the app as an Office cloud storage service under the current user's registry hive.
 * RegisterOrUpdate opens or creates the service key named by the app's GUID and writes its display
 * name, learn-more and manage URLs and local folder root. It then opens or creates a Thumbnails
 * subkey beneath it holding six icon URLs. Text values come from the resources provider and the
 * folder root from the cached current user, so each call writes what they hold at that moment.
 */
using Microsoft.Win32;
using System;
using Common.Services.RegistryService;
using Common.UserManagement;

namespace App.Core.Services
{
    public class OfficeCloudStorageService : IOfficeCloudStorageService
    {
        /// <summary>
        /// Every key lookup and creation in this class goes through this registry service.
        /// </summary>
        private readonly IRegistryService _registryServiceMock;
        private readonly Common.Services.AppService.IAppService _appService;
        private readonly IUserCache _userCache;
        private readonly IResourcesProvider _resourcesProvider;

        public OfficeCloudStorageService(
            IRegistryService registryServiceMock,
            Common.Services.AppService.IAppService appService,
            IUserCache userCache,
            IResourcesProvider resourcesProvider)
        {
            _registryServiceMock = registryServiceMock;
            _appService = appService;
            _userCache = userCache;
            _resourcesProvider = resourcesProvider;
        }

        public void RegisterOrUpdate()
        {
            // hkcu (registry key) = current user
            Common.Adapter.IRegistryKey hkcu = _registryServiceMock.GetHkcuRegKey();

            //HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Common\Cloud Storage\{ID}
            Common.Adapter.IRegistryKey serviceKey = CreateServiceKey(hkcu);

            // Runs after CreateServiceKey because the Thumbnails subkey is opened beneath the key
            // it returns.
            CreateThumbnailsSubKey(serviceKey);
        }

        /// <summary>
        /// The key name ends in the app service's GUID, so repeated calls reach the same key and
        /// write the same value names again.
        /// </summary>
        private Common.Adapter.IRegistryKey CreateServiceKey(Common.Adapter.IRegistryKey hkcu)
        {
            //HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Common\Cloud Storage\{ID}
            Common.Adapter.IRegistryKey serviceKey = _registryServiceMock.OpenOrCreateSubRegKey(hkcu,
                "Software\\Microsoft\\Office\\Common\\Cloud Storage\\" + _appService.GetOfficeCloudStorageServiceUniqueGuid(), true);

            
            serviceKey.SetValue("DisplayName", _resourcesProvider.OfficeCloudStorageServiceDisplayName);

            
            serviceKey.SetValue("LearnMoreURL",
                _resourcesProvider.OfficeCloudStorageServiceLearnMoreUrl);

            
            serviceKey.SetValue("ManageUrl", 
                _resourcesProvider.OfficeCloudStorageServiceManageUrl);

            SetLocalFolderRoot(serviceKey);

            return serviceKey;
        }

        private void SetLocalFolderRoot(Common.Adapter.IRegistryKey serviceKey)
        {
            // Uses the current alias folder path, not SyncFolderPath, read from the user cache at
            // call time.
            var sync = _userCache.GetCurrentUser().CurrentAliasFolderPath;
            serviceKey.SetValue("LocalFolderRoot", sync);
        }

        private void CreateThumbnailsSubKey(Common.Adapter.IRegistryKey serviceKey)
        {
            Common.Adapter.IRegistryKey thumbnailsKey = _registryServiceMock.OpenOrCreateSubRegKey(serviceKey, "Thumbnails", true);

            // Thumbnail URLs are written with an explicit string kind, while the service key
            // values use the overload without one.
            thumbnailsKey.SetValue("Url16x16", _resourcesProvider.OfficeCloudStorageServiceUrl16X16, RegistryValueKind.String);
            thumbnailsKey.SetValue("Url20x20", _resourcesProvider.OfficeCloudStorageServiceUrl20X20, RegistryValueKind.String);

            thumbnailsKey.SetValue("Url24x24", _resourcesProvider.OfficeCloudStorageServiceUrl24X24, RegistryValueKind.String);
            thumbnailsKey.SetValue("Url32x32", _resourcesProvider.OfficeCloudStorageServiceUrl32X32, RegistryValueKind.String);

            thumbnailsKey.SetValue("Url40x40", _resourcesProvider.OfficeCloudStorageServiceUrl40X40, RegistryValueKind.String);
            thumbnailsKey.SetValue("Url48x48", _resourcesProvider.OfficeCloudStorageServiceUrl48X48, RegistryValueKind.String);
        }
    }
}

/*
 * Builds and caches the camera upload folder path and its two JSON file paths under the user's
 * local app data account folder. Each path is computed on first request and reused for the
 * instance's lifetime. A later change of the account folder is therefore not picked up.
 */
using System.IO;
using Common.Adapter;
using Common.Services.PathProvider;

namespace App.Core.CameraUpload.Settings
{
    public class CameraUploadSettingsPathProvider : ICameraUploadSettingsPathProvider
    {
        private readonly ILocalAppDataUserAccountFolderPathProvider _localAppDataUserAccountFolderPathProvider;
        private readonly IDirectory _directory;
        private string _cameraUploadFolderPath;
        private string _blackListFilePath;
        private string _settingsFilePath;

        public CameraUploadSettingsPathProvider(ILocalAppDataUserAccountFolderPathProvider localAppDataUserAccountFolderPathProvider, IDirectory directory)
        {
            _localAppDataUserAccountFolderPathProvider = localAppDataUserAccountFolderPathProvider;
            _directory = directory;
        }

        public string GetCameraUploadFolderPath()
        {
            // The assignment expression stores and returns the combined path, so later calls
            // return the cached string.
            return _cameraUploadFolderPath ?? (_cameraUploadFolderPath = Path.Combine(
                _localAppDataUserAccountFolderPathProvider.FolderPath,
                "camera_upload"
            ));
        }

        public void EnsureCameraUploadFolderExists()
        {
            if (!_directory.Exists(GetCameraUploadFolderPath()))
            {
                _directory.CreateDirectory(GetCameraUploadFolderPath());
            }
        }

        public string GetBlackListFilePath()
        {
            // For example, folder ".../camera_upload" gives
            // ".../camera_upload/blacklisted_devices.json".
            return _blackListFilePath ?? (_blackListFilePath = Path.Combine(
                GetCameraUploadFolderPath(),
                "blacklisted_devices.json"
            ));
        }

        public string GetSettingsFilePath()
        {
            return _settingsFilePath ?? (_settingsFilePath = Path.Combine(
                GetCameraUploadFolderPath(),
                "settings.json"
            ));
        }
    }
}

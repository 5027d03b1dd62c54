/*
 * Maps the two camera upload documents, the settings object and the blacklist, onto their file
 * paths. It passes loading and saving to the files provider. Each getter builds a fresh default
 * that is returned when the file is missing or unreadable.
 */
using System.Collections.Generic;

namespace App.Core.CameraUpload.Settings.SettingsPersister
{
    public class CameraUploadSettingsPersister : ICameraUploadSettingsPersister
    {
        private readonly ICameraUploadSettingsPathProvider _cameraUploadSettingsPathProvider;
        private readonly ICameraUploadSettingsFilesProvider _cameraUploadSettingsFilesProvider;

        public CameraUploadSettingsPersister(ICameraUploadSettingsPathProvider cameraUploadSettingsPathProvider, ICameraUploadSettingsFilesProvider cameraUploadSettingsFilesProvider)
        {
            _cameraUploadSettingsPathProvider = cameraUploadSettingsPathProvider;
            _cameraUploadSettingsFilesProvider = cameraUploadSettingsFilesProvider;
        }

        public CameraUploadSettingsFile GetSettingsFile()
        {
            // A new default each call, so a caller changing it affects no later call; with no
            // stored file, photos and videos are imported.
            var defaultSettingsFile = new CameraUploadSettingsFile()
            {
                ImportMode = CameraUploadImportMode.PhotosAndVideos
            };

            return _cameraUploadSettingsFilesProvider.GetSettingsFile(
                _cameraUploadSettingsPathProvider.GetSettingsFilePath(),
                defaultSettingsFile
            );
        }

        public void SaveSettingsFile(CameraUploadSettingsFile fileContent)
        {
            _cameraUploadSettingsFilesProvider.SaveSettingsFile(
                _cameraUploadSettingsPathProvider.GetSettingsFilePath(),
                fileContent
            );
        }

        public List<CameraUploadKnownDevice> GetBlacklistedDevicesList()
        {
            // An empty list when nothing is stored, so callers can add to it and save it back, as
            // AddToBlacklist does.
            var defaultFile = new List<CameraUploadKnownDevice>();

            return _cameraUploadSettingsFilesProvider.GetSettingsFile(
                _cameraUploadSettingsPathProvider.GetBlackListFilePath(),
                defaultFile
            );
        }

        public void SaveBlacklistedDevicesList(IList<CameraUploadKnownDevice> devices)
        {
            // The whole list is written, replacing the previous blacklist file.
            _cameraUploadSettingsFilesProvider.SaveSettingsFile(
                _cameraUploadSettingsPathProvider.GetBlackListFilePath(),
                devices
            );
        }
    }
}

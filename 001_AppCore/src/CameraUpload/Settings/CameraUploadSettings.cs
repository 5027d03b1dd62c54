/*
 * Reads and writes the import mode in the camera upload settings file. SetImportMode loads the
 * whole file, changes one field and saves it back. If loading failed, the saved file holds the
 * persister's defaults plus the new mode.
 */
using Common;
using App.Core.CameraUpload.Settings.SettingsPersister;

namespace App.Core.CameraUpload.Settings
{
    public class CameraUploadSettings : ICameraUploadSettings
    {
        private readonly ICameraUploadSettingsPersister _cameraUploadSettingsPersister;

        public CameraUploadSettings(ICameraUploadSettingsPersister cameraUploadSettingsPersister)
        {
            _cameraUploadSettingsPersister = cameraUploadSettingsPersister;
        }

        public CameraUploadImportMode GetImportMode()
        {
            var importStatus = _cameraUploadSettingsPersister.GetSettingsFile().ImportMode;

            return importStatus;
        }

        public void SetImportMode(CameraUploadImportMode importMode)
        {
            var cameraUploadSettingsFile = _cameraUploadSettingsPersister.GetSettingsFile();
            cameraUploadSettingsFile.ImportMode = importMode;

            _cameraUploadSettingsPersister.SaveSettingsFile(cameraUploadSettingsFile);
        }
    }
}

/*
 * Reads and writes the camera upload settings file and the list of blacklisted devices, each
 * passed or returned as a whole.
 */
namespace App.Core.CameraUpload.Settings.SettingsPersister
{
    public interface ICameraUploadSettingsPersister
    {
        CameraUploadSettingsFile GetSettingsFile();

        void SaveSettingsFile(CameraUploadSettingsFile settings);

        void SaveBlacklistedDevicesList(IList<CameraUploadKnownDevice> devices);

        List<CameraUploadKnownDevice> GetBlacklistedDevicesList();
    }
}

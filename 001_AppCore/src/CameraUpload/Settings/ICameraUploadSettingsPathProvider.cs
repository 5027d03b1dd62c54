/*
 * Gives the paths of the camera upload folder, blacklist file and settings file.
 */
namespace App.Core.CameraUpload.Settings
{
    
    public interface ICameraUploadSettingsPathProvider
    {
        string GetCameraUploadFolderPath();

        string GetBlackListFilePath();

        string GetSettingsFilePath();
    }
}


namespace App.Core.CameraUpload.Settings
{
    
    /// <summary>
    /// Both the blacklist and the settings are JSON files and go through these two methods.
    /// </summary>
    public interface ICameraUploadSettingsFilesProvider
    {
        /// <summary>
        /// The blacklist file, and the settings file is both saved JSON files on the user's machine, and this method serves as an unified way, to read a settings file into a common deserialized object.
        /// </summary>
        T? GetSettingsFile<T>(string path, T defaultResult);

        /// <summary>
        /// The blacklist file, and the settings file is both saved JSON files on the user's machine, and this method serves as an unified way, to save the deserialized object into the location of the file.
        /// </summary>
        void SaveSettingsFile<T>(string path, T objectToSave);
    }
}

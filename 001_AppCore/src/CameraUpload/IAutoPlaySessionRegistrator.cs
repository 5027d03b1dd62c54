namespace App.Core.CameraUpload
{
    /// <summary>
    /// Receives the application path so the autoplay entry can start this executable.
    /// </summary>
    public interface IAutoPlaySessionRegistrator
    {
        /// <summary>
        /// This method registers our custom autoplay handler to appear in the Windows dialog when a camera device is plugged in.
        /// </summary>
        void RegisterOrUpdateRegistryEntries(string appFilePath);
    }
}

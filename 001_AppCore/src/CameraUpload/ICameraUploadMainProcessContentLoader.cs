namespace App.Core.CameraUpload
{
    /// <summary>
    /// Reports its progress through the shared upload state, not through a return value.
    /// </summary>
    public interface ICameraUploadMainProcessContentLoader
    {
        /// <summary>
        /// This method cares about the content loading. This means, we cannot use this method without
        /// limitation to test only one small part of the process. It is right, but this is the cost that we pay for
        /// nice progress reporting on the UI.
        /// </summary>
        Task StartDeviceContentScan(string deviceId);
    }
}

namespace App.Core.CameraUpload
{
    /// <summary>
    /// Finds the devices and reports them through the state holder so the UI can follow along.
    /// </summary>
    public interface ICameraUploadMainProcessDevicesFinder
    {
        /// <summary>
        /// This method cares about the devices importing. This means, we cannot use this method without
        /// limitation to test only one small part of the process. It is right, but this is the cost that we pay for
        /// nice progress reporting on the UI.
        /// </summary>
        Task StartDevicesScan();
    }
}

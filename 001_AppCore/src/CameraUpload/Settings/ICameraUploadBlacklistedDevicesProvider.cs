using WpdNet.Lib.Model;

namespace App.Core.CameraUpload.Settings
{
    /// <summary>
    /// Blacklisted devices are removed from the list before an import is offered.
    /// </summary>
    public interface ICameraUploadBlacklistedDevicesProvider
    {
        IEnumerable<WpdRootEntry> FilterBlacklistedDevices(IEnumerable<WpdRootEntry> devices);

        /// <summary>
        /// The user can blacklist devices. In this case, it will not start the import
        /// for those devices. For example, if the user selects No on the first import question.
        /// </summary>
        void AddToBlacklist(string deviceId);
    }
}

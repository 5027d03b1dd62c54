/*
 * Pairs the loaded device with the target import folder. The executor builds it and passes it
 * through ImportFiles to each file transfer.
 */
using App.Core.CameraUpload.Models;

namespace App.Core.CameraUpload
{
    public class ImportParameters
    {
        public ImportParameters(FullyLoadedWpd device, string importFolderPath)
        {
            LoadedWpd = device;
            ImportFolderPath = importFolderPath;
        }

        public FullyLoadedWpd LoadedWpd { get; }
        public string ImportFolderPath { get; }
    }
}

/*
 * Holds one device's import progress: the loaded device, fixed at construction, plus item counts
 * and the import folder that the state holder fills in as the import proceeds.
 */
using App.Core.CameraUpload.Models;
using WpdNet.Lib.Model;

namespace App.Core.CameraUpload
{
    public class CameraUploadDeviceState
    {
        public CameraUploadDeviceState(FullyLoadedWpd device)
        {
            Device = device;
        }

        public FullyLoadedWpd Device { get; }

        public int ImportableItemsCount { get; set; }
        public int SuccessfullyImportedItemsCount { get; set; }
        public string ImportFolderPath { get; set; }
    }
}

/*
 * Final result of a camera upload: the device name, how many items could be imported, how many
 * were, and the target folder.
 */
using Hub.Common.MessageData;

namespace Hub.Common.MessageData.CameraUpload
{
    public class CameraUploadFinished : IHubMessageData
    {
        public string DeviceName { get; set; }
        public int ImportableItemsCount { get; set; }
        public int SuccessfullyImportedItemsCount { get; set; }
        public string ImportFolderPath { get; set; }
    }
}

/*
 * Running counts of a camera upload: importable items and those imported so far.
 */
using Hub.Common.MessageData;

namespace Hub.Common.MessageData.CameraUpload
{
    public class CameraUploadProgressReport : IHubMessageData
    {
        public int ImportableItemsCount { get; set; }
        public int SuccessfullyImportedItemsCount { get; set; }
    }
}

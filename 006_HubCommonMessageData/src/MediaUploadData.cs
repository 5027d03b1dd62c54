/*
 * Carries a media upload import mode as a plain integer code.
 */
namespace Hub.Common.MessageData
{
    public class MediaUploadData : IHubMessageData
    {
        public int MediaUploadImportMode { get; set; }
    }
}

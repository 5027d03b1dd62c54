/*
 * Sync transfer progress in bytes: done and total for both upload and download.
 */
namespace Hub.Common.MessageData
{
    public class SyncTransferInfoData : IHubMessageData
    {
        public long DownloadedBytes { get; set; }
        public long UploadedBytes { get; set; }
        public long TotalBytesToUpload { get; set; }
        public long TotalBytesToDownload { get; set; }
    }
}

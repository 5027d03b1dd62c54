/*
 * Mutable byte counters that pair the bytes already moved with the total expected, for uploads and
 * for downloads.
 */
namespace Core.Sync
{
    public class SyncTransferInfo
    {
        public long UploadedBytes { set; get; }
        
        public long TotalBytesToUpload { set; get; }
        
        public long DownloadedBytes { set; get; }
        
        public long TotalBytesToDownload { set; get; }
    }
}

/*
 * Hub message with progress counts: bytes and items done so far against their totals.
 */
namespace Hub.Common.MessageData
{
    public class BackupRestoreProgressReport : IHubMessageData
    {
        public long Bytes { get; set; }
        public long BytesTotal { get; set; }
        public int Count { get; set; }
        public int CountTotal { get; set; }
    }
}

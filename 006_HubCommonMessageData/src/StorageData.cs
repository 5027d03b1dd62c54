namespace Hub.Common.MessageData
{
    /// <summary>
    /// Storage use in bytes; ShowDefault when it could not be read.
    /// </summary>
    public class StorageData : IHubMessageData
    {
        public bool ShowDefault { get; set; }
        public long UsedStorageInByte { get; set; }
        public long UsedBySnapshotsInByte { get; set; }
        public long UsedByDeviceBackupsInByte { get; set; }
        public long MaxStorageInByte { get; set; }
    }
}

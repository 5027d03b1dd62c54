/*
 * Hub message with one backup's identity, its device and OS details, its dates as preformatted
 * strings, its total size and a nested MetaData for each media kind.
 */
namespace Hub.Common.MessageData
{
    /// <summary>
    /// A backup as the UI lists it: dates as strings and the size of each media kind.
    /// </summary>
    public class BackupData : IHubMessageData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string OsFamily { get; set; }
        public string FormattedOsFamily { get; set; }
        public string DeviceName { get; set; }
        public string Version { get; set; }
        public string StartDate { get; set; }
        public string FinishDate { get; set; }
        public string FinishDateFormatted { get; set; }
        public string ModificationDate { get; set; }
        public long Size { get; set; }
        public MetaData FilesMetaData { get; set; }
        public MetaData ImagesMetaData { get; set; }
        public MetaData VideosMetaData { get; set; }
        public MetaData AudiosMetaData { get; set; }
        public MetaData CalendarsMetaData { get; set; }
        public MetaData ContactsMetaData { get; set; }

        /// <summary>
        /// Each media kind uses this same pair of a byte total and an item count.
        /// </summary>
        public class MetaData
        {
            public long Bytes { get; set; }
            public long Count { get; set; }
        }
    }
}

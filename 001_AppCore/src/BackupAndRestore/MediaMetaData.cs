using Newtonsoft.Json;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// How many items of one media kind a backup holds and their total size.
    /// </summary>
    public class MediaMetaData
    {
        [JsonProperty("bytes")]
        public long Bytes { get; set; }

        [JsonProperty("count")]
        public long Count { get; set; }
    }
}

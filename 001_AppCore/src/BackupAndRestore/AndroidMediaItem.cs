using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// One media file of an Android backup: stored once under its fingerprint, restored to each of
    /// the device paths it had.
    /// </summary>
    public class AndroidMediaItem
    {
        [JsonProperty("fingerprint")]
        public string Fingerprint { get; set; }

        [JsonProperty("fileExtension")]
        public string FileExtension { get; set; }

        [JsonProperty("sizeInBytes")]
        public long SizeInBytes { get; set; }

        [JsonProperty("paths")]
        public List<string> Paths { get; set; } = new List<string>();
    }
}

using Newtonsoft.Json;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// One file or folder of a Windows backup, as files.json lists it.
    /// </summary>
    public class BackupItem
    {
        [JsonProperty("localPath")]
        public string LocalPath { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("fileSystemType")]
        public FileSystemType FileSystemType { get; set; }

        [JsonProperty("sizeInBytes")]
        public long SizeInBytes { get; set; }

        [JsonProperty("fingerprint")]
        public string Fingerprint { get; set; }

        [JsonIgnore]
        public BackupAction Action { get; set; }

        [JsonIgnore]
        public bool HasLocalErrors { get; set; }
    }
}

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

        // One item per local path, as the snapshot's duplicate check (List.Contains) expects.
        public override bool Equals(object obj) => obj is BackupItem other && string.Equals(LocalPath, other.LocalPath, StringComparison.Ordinal);

        public override int GetHashCode() => LocalPath?.GetHashCode() ?? 0;
    }
}

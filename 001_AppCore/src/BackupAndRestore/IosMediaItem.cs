using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// One media file of an iOS backup: stored under its fingerprint, restored under its id as
    /// file name into each album it belongs to.
    /// </summary>
    public class IosMediaItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("fingerprint")]
        public string Fingerprint { get; set; }

        [JsonProperty("fileExtension")]
        public string FileExtension { get; set; }

        [JsonProperty("sizeInBytes")]
        public long SizeInBytes { get; set; }

        [JsonProperty("pathDictionary")]
        public IosMediaPathDictionary PathDictionary { get; set; } = new IosMediaPathDictionary();
    }

    public class IosMediaPathDictionary
    {
        [JsonProperty("albums")]
        public List<string> Albums { get; set; } = new List<string>();
    }
}

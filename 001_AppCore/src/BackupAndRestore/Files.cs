using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The model of files.json: the items of a Windows backup, their totals, and the offset at
    /// which the next item is patched into the remote file.
    /// </summary>
    public class Files
    {
        [JsonProperty("items")]
        public List<BackupItem> Items { get; set; } = new List<BackupItem>();

        [JsonIgnore]
        public MediaMetaData MediaMetaData
        {
            get
            {
                var metaData = new MediaMetaData();
                foreach (var item in Items)
                {
                    if (item.FileSystemType == FileSystemType.File)
                    {
                        metaData.Count++;
                        metaData.Bytes += item.SizeInBytes;
                    }
                }

                return metaData;
            }
        }

        [JsonIgnore]
        public long Offset { get; private set; }

        public void IncreaseOffset(long increment)
        {
            Offset += increment;
        }
    }
}

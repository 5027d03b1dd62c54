/*
 * The list of iOS media items, serialized under "items".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore
{
    public class IosMediaItems
    {
        [JsonProperty("items")]
        public List<IosMediaItem> Items { get; set; }
    }
}

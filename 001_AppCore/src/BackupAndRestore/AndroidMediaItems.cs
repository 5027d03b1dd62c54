/*
 * The list of an Android backup's media items, read from the JSON key "items".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore
{
    public class AndroidMediaItems
    {
        [JsonProperty("items")]
        public List<AndroidMediaItem> Items { get; set; }
    }
}

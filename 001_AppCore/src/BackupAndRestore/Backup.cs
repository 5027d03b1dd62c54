using System;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The model of a device's backup.json: when and where the backup was made and how much of each
    /// media kind it holds. Desktop and mobile backups share it; OsFamily tells them apart.
    /// </summary>
    public class Backup
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("osFamily")]
        public string OsFamily { get; set; }

        [JsonProperty("deviceName")]
        public string DeviceName { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        [JsonProperty("finishDate")]
        public DateTime FinishDate { get; set; }

        [JsonProperty("modificationDate")]
        public DateTime ModificationDate { get; set; }

        [JsonProperty("filesMetaData")]
        public MediaMetaData FilesMetaData { get; set; } = new MediaMetaData();

        [JsonProperty("imagesMetaData")]
        public MediaMetaData ImagesMetaData { get; set; } = new MediaMetaData();

        [JsonProperty("videosMetaData")]
        public MediaMetaData VideosMetaData { get; set; } = new MediaMetaData();

        [JsonProperty("audiosMetaData")]
        public MediaMetaData AudiosMetaData { get; set; } = new MediaMetaData();

        [JsonProperty("calendarsMetaData")]
        public MediaMetaData CalendarsMetaData { get; set; } = new MediaMetaData();

        [JsonProperty("contactsMetaData")]
        public MediaMetaData ContactsMetaData { get; set; } = new MediaMetaData();
    }
}

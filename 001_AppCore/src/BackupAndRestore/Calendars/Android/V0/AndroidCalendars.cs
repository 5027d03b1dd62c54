/*
 * Root object of the Android V0 calendars JSON, with bytes and count values next to the list of
 * calendars.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Calendars.Android.V0;

[JsonObject(MemberSerialization.OptIn)]
public class AndroidCalendars
{
    [JsonProperty("bytes")] public long Bytes { get; set; }
    [JsonProperty("count")] public int Count { get; set; }
    [JsonProperty("calendars")] public IEnumerable<AndroidCalendar>? Calendars { get; set; }
}

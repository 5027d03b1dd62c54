/*
 * Root object of the iOS V0 calendars JSON, with the same three keys as the Android root.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Calendars.IOS.V0;

[JsonObject(MemberSerialization.OptIn)]
public class IosCalendars
{
    [JsonProperty("bytes")] public long Bytes { get; set; }
    [JsonProperty("count")] public int Count { get; set; }
    [JsonProperty("calendars")] public IEnumerable<IosCalendar>? Calendars { get; set; }
}

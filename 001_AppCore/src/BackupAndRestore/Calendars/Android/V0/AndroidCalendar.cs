/*
 * Json.NET shape of one calendar in the Android V0 backup JSON; with opt-in serialization only the
 * members marked JsonProperty are read or written.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Calendars.Android.V0;

[JsonObject(MemberSerialization.OptIn)]
public class AndroidCalendar
{
    [JsonProperty("id")] public string? Id { get; set; }
    [JsonProperty("title")] public string? Title { get; set; }
    [JsonProperty("androidAccountName")] public string? AndroidAccountName { get; set; }
    [JsonProperty("events")] public IEnumerable<AndroidCalendarEvent>? Events { get; set; }
}

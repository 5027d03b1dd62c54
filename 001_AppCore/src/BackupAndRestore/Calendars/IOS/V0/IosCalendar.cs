/*
 * Json.NET shape of one calendar in the iOS V0 backup JSON; unlike the Android shape it has no
 * account name.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Calendars.IOS.V0;

[JsonObject(MemberSerialization.OptIn)]
public class IosCalendar
{
    [JsonProperty("id")] public string? Id { get; set; }
    [JsonProperty("title")] public string? Title { get; set; }
    [JsonProperty("events")] public IEnumerable<IosCalendarEvent>? Events { get; set; }
}

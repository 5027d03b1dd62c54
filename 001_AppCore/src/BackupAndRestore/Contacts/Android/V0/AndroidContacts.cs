/*
 * Root object of the Android V0 contacts JSON: bytes and count values plus the contacts list.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Contacts.Android.V0;

[JsonObject(MemberSerialization.OptIn)]
public class AndroidContacts
{
    [JsonProperty("bytes")] public long Bytes { get; set; }
    [JsonProperty("count")] public int Count { get; set; }
    [JsonProperty("contacts")] public IEnumerable<AndroidContact>? Contacts { get; set; }
}

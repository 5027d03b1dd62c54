/*
 * JSON shape of one labelled phone number of an iOS contact; both fields are optional.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Contacts.IOS.V0;

[JsonObject(MemberSerialization.OptIn)]
public class IosTelephone
{
    [JsonProperty("number")]
    public string? Number { get; set; }

    [JsonProperty("label")]
    public string? Label { get; set; }
}

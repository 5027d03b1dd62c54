/*
 * JSON shape of one labelled email address of an iOS contact; both fields are optional.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Contacts.IOS.V0;

[JsonObject(MemberSerialization.OptIn)]
public class IosEmail
{
    [JsonProperty("address")]
    public string? Address { get; set; }

    [JsonProperty("label")]
    public string? Label { get; set; }
}

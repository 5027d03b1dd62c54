/*
 * JSON shape of one postal address in an iOS contact backup; opt-in serialization means only the
 * five attributed properties are read or written, and all of them are optional.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Contacts.IOS.V0;

[JsonObject(MemberSerialization.OptIn)]
public class IosAddress
{
    [JsonProperty("country")]
    public string? Country { get; set; }

    [JsonProperty("city")]
    public string? City { get; set; }

    [JsonProperty("street")]
    public string? Street { get; set; }

    [JsonProperty("postalCode")]
    public string? PostalCode { get; set; }

    [JsonProperty("label")]
    public string? Label { get; set; }
}

/*
 * Json.NET shape of one postal address of an Android V0 contact; it has no postal code key,
 * although CommonAddress has one.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Contacts.Android.V0;

[JsonObject(MemberSerialization.OptIn)]
public class AndroidAddress
{
    [JsonProperty("country")] public string? Country { get; set; }
    [JsonProperty("city")] public string? City { get; set; }
    [JsonProperty("street")] public string? Street { get; set; }
    [JsonProperty("label")] public string? Label { get; set; }
    /// <summary>
    /// An int read as given from the JSON, next to the free-text label.
    /// </summary>
    [JsonProperty("labelType")] public int LabelType { get; set; }
}

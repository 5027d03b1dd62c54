/*
 * Json.NET shape of one contact email: address text, a label string and an int labelType.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Contacts.Android.V0;

[JsonObject(MemberSerialization.OptIn)]
public class AndroidEmail
{
    [JsonProperty("address")] public string? Address { get; set; }
    [JsonProperty("label")] public string? Label { get; set; }
    [JsonProperty("labelType")] public int LabelType { get; set; }
}

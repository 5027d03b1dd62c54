/*
 * Json.NET shape of one contact phone number: number text, a label string and an int labelType.
 */
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Contacts.Android.V0;

[JsonObject(MemberSerialization.OptIn)]
public class AndroidTelephone
{
    [JsonProperty("number")] public string? Number { get; set; }
    [JsonProperty("label")] public string? Label { get; set; }
    [JsonProperty("labelType")] public int LabelType { get; set; }
}

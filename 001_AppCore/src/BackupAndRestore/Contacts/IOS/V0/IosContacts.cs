/*
 * Root JSON shape of an iOS contacts backup; a missing "bytes" or "count" reads as zero, and a
 * missing "contacts" list reads as null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Contacts.IOS.V0;

[JsonObject(MemberSerialization.OptIn)]
public class IosContacts
{

    [JsonProperty("bytes")]
    public long Bytes { get; set; }

    [JsonProperty("count")]
    public int Count { get; set; }

    [JsonProperty("contacts")]
    public IEnumerable<IosContact>? Contacts { get; set; }
}

/*
 * Json.NET shape of one Android V0 contact, holding names, birthday, company and lists of emails,
 * postal addresses and phone numbers.
 */
using App.Core.BackupAndRestore.Contacts.Common;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Contacts.Android.V0;

[JsonObject(MemberSerialization.OptIn)]
public class AndroidContact
{
    [JsonProperty("firstName")] public string? FirstName { get; set; }
    [JsonProperty("middleName")] public string? MiddleName { get; set; }
    [JsonProperty("lastName")] public string? LastName { get; set; }

    /// <summary>
    /// Nullable, so a missing birthday stays null; its text format is set by
    /// ContactBirthdayDateTimeConverter.
    /// </summary>
    [JsonProperty("birthday")]
    [JsonConverter(typeof(ContactBirthdayDateTimeConverter))]
    public DateTime? Birthday { get; set; }

    [JsonProperty("company")] public string? Company { get; set; }
    /// <summary>
    /// JSON keys differ from the C# names here: emailAddresses, postalAddresses and numbers fill
    /// Emails, Addresses and Telephones.
    /// </summary>
    [JsonProperty("emailAddresses")] public IEnumerable<AndroidEmail>? Emails { get; set; }
    [JsonProperty("postalAddresses")] public IEnumerable<AndroidAddress>? Addresses { get; set; }
    [JsonProperty("numbers")] public IEnumerable<AndroidTelephone>? Telephones { get; set; }
}

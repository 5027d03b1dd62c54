/*
 * JSON shape of one iOS contact. It holds name parts, a company, and a birthday parsed by the
 * shared birthday converter. It also holds optional lists of emails, addresses and phone numbers,
 * each using the sibling V0 types.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using App.Core.BackupAndRestore.Contacts.Common;

namespace App.Core.BackupAndRestore.Contacts.IOS.V0;

    [JsonObject(MemberSerialization.OptIn)]
    public class IosContact
    {
        [JsonProperty("firstName")]
        public string? FirstName { get; set; }

        [JsonProperty("middleName")]
        public string? MiddleName { get; set; }

        [JsonProperty("lastName")]
        public string? LastName { get; set; }

        [JsonProperty("birthday")]
        [JsonConverter(typeof(ContactBirthdayDateTimeConverter))]
        public DateTime? Birthday { get; set; }

        [JsonProperty("company")]
        public string? Company { get; set; }

        [JsonProperty("emails")]
        public IEnumerable<IosEmail>? Emails { get; set; }

        [JsonProperty("addresses")]
        public IEnumerable<IosAddress>? Addresses { get; set; }

        /// <summary>
        /// The JSON key is "numbers", not "telephones", so renaming this property leaves the wire
        /// format unchanged.
        /// </summary>
        [JsonProperty("numbers")]
        public IEnumerable<IosTelephone>? Telephones { get; set; }
    }

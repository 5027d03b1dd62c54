using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.VCard.Model
{
    /// <summary>
    /// Plain data for one vCard contact. The formatted name is the given, additional and family
    /// names joined by spaces, leaving out empty parts.
    /// </summary>
    public class VCardContact : IVCardContact
    {
        public string FullName
        {
            get { return string.Join(" ", new[] { GivenName, AdditionalName, FamilyName }.Where(n => !string.IsNullOrWhiteSpace(n))); }
        }

        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        public string AdditionalName { get; set; }
        public string HonorificPrefix { get; set; }
        public string HonorificSuffix { get; set; }
        public DateTime Birthday { get; set; }
        public string Organization { get; set; }
        public IEnumerable<IVCardTelephone> Telephones { get; set; }
        public IEnumerable<IVCardEmail> Emails { get; set; }
        public IEnumerable<IVCardAddress> Addresses { get; set; }
    }
}

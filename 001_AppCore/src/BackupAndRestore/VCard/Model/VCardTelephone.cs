/*
 * Plain data for one vCard telephone number, its property type and any number of telephone types.
 */
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.VCard.Model
{
    public class VCardTelephone : IVCardTelephone
    {
        public VCardPropertyType PropertyType { get; set; }
        public IEnumerable<VCardTelephoneType> TelephoneType { get; set; }
        public string Number { get; set; }
    }
}

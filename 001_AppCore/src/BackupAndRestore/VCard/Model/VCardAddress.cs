/*
 * Plain data for one vCard address: its property type and the seven parts of an address value,
 * from post office box to country name.
 */
namespace App.Core.BackupAndRestore.VCard.Model
{
    public class VCardAddress : IVCardAddress
    {
        public VCardPropertyType PropertyType { get; set; }
        public string PostOfficeBox { get; set; }
        public string ExtendedAddress { get; set; }
        public string StreetAddress { get; set; }
        public string Locality { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string CountryName { get; set; }
    }
}

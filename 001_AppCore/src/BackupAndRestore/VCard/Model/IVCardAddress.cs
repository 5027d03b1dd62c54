/*
 * Read-only postal address of a vCard contact: seven string parts plus the Work, Home or None tag
 * from IVCardProperty.
 */
namespace App.Core.BackupAndRestore.VCard.Model
{
    
    public interface IVCardAddress : IVCardProperty
    {
        string PostOfficeBox { get; }

        string ExtendedAddress { get; }

        string StreetAddress { get; }

        string Locality { get; }

        string Region { get; }

        string PostalCode { get; }

        string CountryName { get; }
    }
}

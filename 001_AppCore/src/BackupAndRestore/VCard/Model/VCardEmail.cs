/*
 * Plain data for one vCard email address and its property type.
 */
namespace App.Core.BackupAndRestore.VCard.Model
{
    public class VCardEmail : IVCardEmail
    {
        public VCardPropertyType PropertyType { get; set; }
        public string Address { get; set; }
    }
}

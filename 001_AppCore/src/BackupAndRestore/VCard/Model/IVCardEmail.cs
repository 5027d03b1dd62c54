/*
 * One email address of a vCard contact, tagged Work, Home or None.
 */
namespace App.Core.BackupAndRestore.VCard.Model
{
    
    public interface IVCardEmail : IVCardProperty
    {
        string Address { get; }
    }
}

/*
 * Builds a vCard file name from a contact's first and last names, passes it through the injected
 * invalid-character remover, and falls back to a fixed name when both names are blank.
 */
using App.Core.BackupAndRestore.Contacts.Common;

namespace App.Core.BackupAndRestore;

public class ContactFileNameHelper : IContactFileNameHelper
{
    private readonly IInvalidCharRemover _invalidCharRemover;

    public ContactFileNameHelper(IInvalidCharRemover invalidCharRemover)
    {
        _invalidCharRemover = invalidCharRemover;
    }

    public string GetContactFileName(CommonContact commonContact)
    {
        var fileName = $"{commonContact.FirstName} {commonContact.LastName}".Trim();
        // With both names null the interpolation gives " ", which trims to empty and yields
        // "Contact.vcf". With "Ann" and a null last name the result is "Ann.vcf".
        if (string.IsNullOrEmpty(fileName))
        {
            return "Contact.vcf";
        }

        return $"{_invalidCharRemover.RemoveInvalidFileNameChars(fileName)}.vcf";
    }
}

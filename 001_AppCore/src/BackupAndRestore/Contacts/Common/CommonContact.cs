/*
 * Contact model without JSON attributes; it has the same fields as AndroidContact, using the
 * common email, address and telephone types.
 */
namespace App.Core.BackupAndRestore.Contacts.Common;

public class CommonContact
{
    public string? FirstName { get; set; }
    public string? MiddleName { get; set; }
    public string? LastName { get; set; }

    public DateTime? Birthday { get; set; }
    public string? Company { get; set; }

    public IEnumerable<CommonEmail>? Emails { get; set; }
    public IEnumerable<CommonAddress>? Addresses { get; set; }
    public IEnumerable<CommonTelephone>? Telephones { get; set; }
}

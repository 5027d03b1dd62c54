/*
 * Common contacts root with the same bytes, count and list fields.
 */
namespace App.Core.BackupAndRestore.Contacts.Common;

public class CommonContacts
{
    public long Bytes { get; set; }
    public int Count { get; set; }
    public IEnumerable<CommonContact>? Contacts { get; set; }
}

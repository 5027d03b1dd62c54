/*
 * Phone number in the common model, with an optional label object.
 */
namespace App.Core.BackupAndRestore.Contacts.Common;

public class CommonTelephone : ICommonContactProperty
{
    public CommonContactPropertyLabel? Label { get; set; }
    public string? Number { get; set; }
}

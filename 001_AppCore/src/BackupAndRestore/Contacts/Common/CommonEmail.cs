/*
 * Email address in the common model, with an optional label object.
 */
namespace App.Core.BackupAndRestore.Contacts.Common;

public class CommonEmail : ICommonContactProperty
{
    public CommonContactPropertyLabel? Label { get; set; }
    public string? Address { get; set; }
}

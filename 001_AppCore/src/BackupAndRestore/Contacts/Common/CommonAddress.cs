/*
 * Address in the common contact model; its label is one optional object rather than separate
 * fields.
 */
namespace App.Core.BackupAndRestore.Contacts.Common;

public class CommonAddress : ICommonContactProperty
{
    public CommonContactPropertyLabel? Label { get; set; }
    public string? Country { get; set; }
    public string? City { get; set; }
    public string? Street { get; set; }
    public string? PostalCode { get; set; }
}

/*
 * Pairs a CommonLabelType with optional free text for a contact property.
 */
namespace App.Core.BackupAndRestore.Contacts.Common;

public class CommonContactPropertyLabel
{
    public CommonLabelType LabelType { get; set; }
    public string? LabelText { get; set; }
}

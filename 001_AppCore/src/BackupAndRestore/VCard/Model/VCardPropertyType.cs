/*
 * Tag for vCard properties; None marks a property that is neither Work nor Home.
 */
namespace App.Core.BackupAndRestore.VCard.Model
{
    public enum VCardPropertyType
    {
        None,

        Work,

        Home
    }
}

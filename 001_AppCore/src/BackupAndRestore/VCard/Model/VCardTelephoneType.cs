/*
 * Kinds a vCard telephone number can be listed as; several may apply at once.
 */
namespace App.Core.BackupAndRestore.VCard.Model
{
    public enum VCardTelephoneType
    {
        Text,
        Voice,
        Fax,
        Cell,
        Video,
        Pager,
        TextPhone
    }
}

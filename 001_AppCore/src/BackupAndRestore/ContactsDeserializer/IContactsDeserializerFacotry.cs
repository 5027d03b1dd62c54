/*
 * Chooses the contacts deserializer that fits a given backup.
 */
namespace App.Core.BackupAndRestore.ContactsDeserializer
{
    public interface IContactsDeserializerFacotry
    {
        IContactsDeserializer CreateContactsDeserializer(Backup backup);
    }
}

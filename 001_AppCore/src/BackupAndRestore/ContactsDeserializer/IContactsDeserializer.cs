/*
 * Contract that parses one serialized contacts string into the common contacts model.
 */
using App.Core.BackupAndRestore.Contacts.Common;
using Common.Infrastructure;

namespace App.Core.BackupAndRestore.ContactsDeserializer
{
    [NoIocRegistrationRequired]
    public interface IContactsDeserializer
    {
        CommonContacts DeserializeContacts(string serializedContacts);
    }
}

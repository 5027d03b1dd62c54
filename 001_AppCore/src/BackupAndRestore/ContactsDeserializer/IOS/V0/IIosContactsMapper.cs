/*
 * Contract that maps a whole iOS V0 contacts set into the common contacts model.
 */
using App.Core.BackupAndRestore.Contacts.Common;
using App.Core.BackupAndRestore.Contacts.IOS.V0;

namespace App.Core.BackupAndRestore.ContactsDeserializer.IOS.V0
{
    public interface IIosContactsMapper
    {
        CommonContacts Map(IosContacts iosContacts);
    }
}

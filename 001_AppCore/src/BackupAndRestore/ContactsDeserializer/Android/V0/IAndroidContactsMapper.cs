/*
 * Contract that maps a whole Android V0 contacts set into the common contacts model.
 */
using App.Core.BackupAndRestore.Contacts.Android.V0;
using App.Core.BackupAndRestore.Contacts.Common;

namespace App.Core.BackupAndRestore.ContactsDeserializer.Android.V0
{
    public interface IAndroidContactsMapper
    {
        CommonContacts Map(AndroidContacts androidContacts);
    }
}

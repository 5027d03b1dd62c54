/*
 * Turns a JSON contacts string from an Android backup into the shared contact model: the JSON
 * adapter parses it into the Android V0 shape, then the injected mapper converts that.
 */
using App.Core.BackupAndRestore.Contacts.Android.V0;
using App.Core.BackupAndRestore.Contacts.Common;
using Common.Adapter;

namespace App.Core.BackupAndRestore.ContactsDeserializer.Android.V0;

public class AndroidContactsDeserializer : IContactsDeserializer
{
    private readonly IJsonConvert _jsonConvert;
    private readonly IAndroidContactsMapper _androidContactsMapper;

    public AndroidContactsDeserializer(IJsonConvert jsonConvert, IAndroidContactsMapper androidContactsMapper)
    {
        _jsonConvert = jsonConvert;
        _androidContactsMapper = androidContactsMapper;
    }

    public CommonContacts DeserializeContacts(string serializedContacts)
    {
        AndroidContacts androidContacts = _jsonConvert.DeserializeObject<AndroidContacts>(serializedContacts);

        // The parsed object goes to the mapper as it is, with no null check.
        return _androidContactsMapper.Map(androidContacts);
    }
}

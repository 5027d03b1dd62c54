/*
 * Turns a JSON contacts string from an iOS backup into CommonContacts: the JSON adapter parses it
 * into the iOS V0 shape, and the injected iOS mapper converts that.
 */
using App.Core.BackupAndRestore.Contacts.Common;
using App.Core.BackupAndRestore.Contacts.IOS.V0;
using Common.Adapter;

namespace App.Core.BackupAndRestore.ContactsDeserializer.IOS.V0;

public class IosContactsDeserializer : IContactsDeserializer
{
    private readonly IJsonConvert _jsonConvert;
    private readonly IIosContactsMapper _iosContactsMapper;

    public IosContactsDeserializer(IJsonConvert jsonConvert, IIosContactsMapper iosContactsMapper)
    {
        _jsonConvert = jsonConvert;
        _iosContactsMapper = iosContactsMapper;
    }

    public CommonContacts DeserializeContacts(string serializedContacts)
    {
        // Declared nullable, and passed straight to the mapper.
        IosContacts? iosContacts = _jsonConvert.DeserializeObject<IosContacts>(serializedContacts);

        return _iosContactsMapper.Map(iosContacts);
    }
}

/*
 * Builds an AutoMapper mapper once from the iOS mapping config and uses it to convert parsed iOS
 * contacts into CommonContacts.
 */
using App.Core.BackupAndRestore.Contacts.Common;
using App.Core.BackupAndRestore.Contacts.IOS.V0;
using AutoMapper;

namespace App.Core.BackupAndRestore.ContactsDeserializer.IOS.V0;

public class IosContactsMapper : IIosContactsMapper
{
    private readonly IMapper _mapper;

    public static IosContactsMapper Create()
    {
        return new IosContactsMapper(new IosContactsMapperConfig(new IosContactsLabelMapper()));
    }

    /// <summary>
    /// Private, so instances come only from Create, which wires in the config and the label mapper.
    /// </summary>
    private IosContactsMapper(IIosContactsMapperConfig config)
    {
        var mapperConfig = new MapperConfiguration(config.Configure);
        _mapper = mapperConfig.CreateMapper();
    }

    public CommonContacts Map(IosContacts iosContacts)
    {
        return _mapper.Map<IosContacts, CommonContacts>(iosContacts);
    }
}

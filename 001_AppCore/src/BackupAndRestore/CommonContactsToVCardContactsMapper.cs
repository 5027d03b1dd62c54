/*
 * Builds one AutoMapper mapper from the contact map configuration and reuses it to turn a single
 * contact or a whole contact collection into vCard contacts.
 */
namespace App.Core.BackupAndRestore;

using System.Collections.Generic;

using AutoMapper;

using Contacts.Common;

using VCard.Model;

public class CommonContactsToVCardContactsMapper : ICommonContactsToVCardContactsMapper
{
    private readonly IMapper _mapper;

    /// <summary>
    /// The constructor is private, so this factory is the only way in, and it always supplies the
    /// default configuration.
    /// </summary>
    public static CommonContactsToVCardContactsMapper Create()
    {
        return new CommonContactsToVCardContactsMapper(new CommonContactsToVCardContactsMapperConfig());
    }

    private CommonContactsToVCardContactsMapper(ICommonContactsToVCardContactsMapperConfig config)
    {
        _mapper = new MapperConfiguration(config.Configure).CreateMapper();
    }

    public IVCardContact Map(CommonContact commonContact)
    {
        return _mapper.Map<CommonContact, IVCardContact>(commonContact);
    }

    public IEnumerable<IVCardContact> Map(CommonContacts commonContacts)
    {
        // Only the Contacts collection is mapped, element by element, through the single-contact
        // map.
        return _mapper.Map<IEnumerable<CommonContact>, IEnumerable<IVCardContact>>(commonContacts.Contacts);
    }
}

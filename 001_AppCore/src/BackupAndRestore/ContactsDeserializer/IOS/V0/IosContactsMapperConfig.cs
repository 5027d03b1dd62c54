/*
 * Registers the AutoMapper maps from the iOS V0 contact types to the common ones.
 * IosContactsMapper hands Configure to a MapperConfiguration. Plain fields are copied member by
 * member. The Label on each email, address and telephone is built by the injected label mapper,
 * which turns the raw iOS label into text plus a type.
 */
using App.Core.BackupAndRestore.Contacts.Common;
using App.Core.BackupAndRestore.Contacts.IOS.V0;
using AutoMapper;

namespace App.Core.BackupAndRestore.ContactsDeserializer.IOS.V0;

public class IosContactsMapperConfig : IIosContactsMapperConfig
{
    private readonly IIosContactsLabelMapper _iosContactsLabelMapper;

    public IosContactsMapperConfig(IIosContactsLabelMapper iosContactsLabelMapper)
    {
        _iosContactsLabelMapper = iosContactsLabelMapper;
    }
    
    public void Configure(IMapperConfigurationExpression cfg)
    {
        // This map has no member rules, so AutoMapper fills CommonContacts by name matching and
        // uses the element maps below for nested types.
        cfg.CreateMap<IosContacts, CommonContacts>();
        
        cfg.CreateMap<IosContact, CommonContact>()
            .ForMember(m => m.FirstName, y => y.MapFrom(m => m.FirstName))
            .ForMember(m => m.MiddleName, y => y.MapFrom(m => m.MiddleName))
            .ForMember(m => m.LastName, y => y.MapFrom(m => m.LastName))
            .ForMember(m => m.Birthday, y => y.MapFrom(m => m.Birthday))
            .ForMember(m => m.Company, y => y.MapFrom(m => m.Company));

        // The label mapper is called inside the mapping expression, so it runs once for every
        // email mapped.
        cfg.CreateMap<IosEmail, CommonEmail>()
            .ForMember(m => m.Address, y => y.MapFrom(m => m.Address))
            .ForMember(x => x.Label, y => y.MapFrom(m => _iosContactsLabelMapper.MapToLabel(m)));

        cfg.CreateMap<IosAddress, CommonAddress>()
            .ForMember(x => x.Country, y => y.MapFrom(m => m.Country))
            .ForMember(x => x.City, y => y.MapFrom(m => m.City))
            .ForMember(x => x.Street, y => y.MapFrom(m => m.Street))
            .ForMember(x => x.PostalCode, y => y.MapFrom(m => m.PostalCode))
            .ForMember(x => x.Label, y => y.MapFrom(m => _iosContactsLabelMapper.MapToLabel(m)));
        
        cfg.CreateMap<IosTelephone, CommonTelephone>()
            .ForMember(m => m.Number, y => y.MapFrom(m => m.Number))
            .ForMember(x => x.Label, y => y.MapFrom(m => _iosContactsLabelMapper.MapToLabel(m)));
    }
}

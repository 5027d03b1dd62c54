/*
 * Registers AutoMapper maps that turn the common contact model and its address, email and
 * telephone parts into vCard model objects. Each part gets two maps. One targets the vCard
 * interface and builds its result by calling the map for the concrete class, so a caller asking
 * for the interface receives a concrete instance. The other targets the concrete class and spells
 * out the renamed members. Configure has to run on the configuration expression before the mapper
 * is built, or none of these maps exist.
 */
using App.Core.BackupAndRestore.VCard.Model;
using AutoMapper;

namespace App.Core.BackupAndRestore;

public class CommonContactsToVCardContactsMapperConfig : ICommonContactsToVCardContactsMapperConfig
{
    public void Configure(IMapperConfigurationExpression cfg)
    {
        ConfigureContactMapping(cfg);
        ConfigureAddressMapping(cfg);
        ConfigureEmailMapping(cfg);
        ConfigureTelephoneMapping(cfg);
    }

    private static void ConfigureContactMapping(IMapperConfigurationExpression cfg)
    {
        // An interface cannot be instantiated, so ConstructUsing sends the request through the
        // resolution context's mapper to the concrete VCardContact map.
        cfg.CreateMap<Contacts.Common.CommonContact, IVCardContact>()
            .ConstructUsing((x, rc) => rc.Mapper.Map<VCardContact>(x));
        
        // Only the renamed members are listed here; other destination members are left to
        // AutoMapper's same-name matching.
        cfg.CreateMap<Contacts.Common.CommonContact, VCardContact>()
            .ForMember(x => x.GivenName, y => y.MapFrom(m => m.FirstName))
            .ForMember(x => x.AdditionalName, y => y.MapFrom(m => m.MiddleName))
            .ForMember(x => x.FamilyName, y => y.MapFrom(m => m.LastName))
            .ForMember(x => x.Birthday, y => y.MapFrom(m => m.Birthday))
            .ForMember(x => x.Organization, y => y.MapFrom(m => m.Company));
    }

    private static void ConfigureAddressMapping(IMapperConfigurationExpression cfg)
    {
        cfg.CreateMap<Contacts.Common.CommonAddress, IVCardAddress>()
            .ConstructUsing((x, rc) => rc.Mapper.Map<VCardAddress>(x));

        cfg.CreateMap<Contacts.Common.CommonAddress, VCardAddress>()
            .ForMember(x => x.CountryName, y => y.MapFrom(m => m.Country))
            .ForMember(x => x.Locality, y => y.MapFrom(m => m.City))
            .ForMember(x => x.StreetAddress, y => y.MapFrom(m => m.Street))
            .ForMember(x => x.PropertyType, y => y.MapFrom(m => m.Label.LabelType));
    }

    private static void ConfigureEmailMapping(IMapperConfigurationExpression cfg)
    {
        cfg.CreateMap<Contacts.Common.CommonEmail, IVCardEmail>()
            .ConstructUsing((x, rc) => rc.Mapper.Map<VCardEmail>(x));

        cfg.CreateMap<Contacts.Common.CommonEmail, VCardEmail>()
            .ForMember(x => x.Address, y => y.MapFrom(m => m.Address))
            .ForMember(x => x.PropertyType, y => y.MapFrom(m => m.Label.LabelType));
    }

    private static void ConfigureTelephoneMapping(IMapperConfigurationExpression cfg)
    {
        cfg.CreateMap<Contacts.Common.CommonTelephone, IVCardTelephone>()
            .ConstructUsing((x, rc) => rc.Mapper.Map<VCardTelephone>(x));

        cfg.CreateMap<Contacts.Common.CommonTelephone, VCardTelephone>()
            .ForMember(x => x.Number, y => y.MapFrom(m => m.Number))
            .ForMember(x => x.PropertyType, y => y.MapFrom(m => m.Label.LabelType))
            .ForMember(x => x.TelephoneType, y => y.MapFrom(_ => new[]
            {
                VCardTelephoneType.Text,
                VCardTelephoneType.Voice
            }));
    }
}

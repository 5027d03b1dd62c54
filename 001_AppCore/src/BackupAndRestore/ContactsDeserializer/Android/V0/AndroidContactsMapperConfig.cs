/*
 * Defines the AutoMapper maps from the Android contact model to the common one. Plain fields copy
 * across by name. The Label on each email, address and phone number is built by the injected label
 * mapper from the source item's code and text.
 */
using App.Core.BackupAndRestore.Contacts.Android.V0;
using App.Core.BackupAndRestore.Contacts.Common;
using AutoMapper;

namespace App.Core.BackupAndRestore.ContactsDeserializer.Android.V0;

public class AndroidContactsMapperConfig : IAndroidContactsMapperConfig
{
	/// <summary>
	/// The Label map lambdas below capture this field, so the compiled mapper keeps calling this
	/// instance for as long as it lives.
	/// </summary>
	private readonly IAndroidContactsLabelMapper _androidContactsLabelMapper;

	public AndroidContactsMapperConfig(IAndroidContactsLabelMapper androidContactsLabelMapper)
	{
		_androidContactsLabelMapper = androidContactsLabelMapper;
	}

	public void Configure(IMapperConfigurationExpression cfg)
	{
		// Registered with no member rules, so its members are matched only by name.
		cfg.CreateMap<AndroidContacts, CommonContacts>();
		cfg.CreateMap<AndroidContact, CommonContact>()
			.ForMember(m => m.FirstName, y => y.MapFrom(m => m.FirstName))
			.ForMember(m => m.MiddleName, y => y.MapFrom(m => m.MiddleName))
			.ForMember(m => m.LastName, y => y.MapFrom(m => m.LastName))
			.ForMember(m => m.Birthday, y => y.MapFrom(m => m.Birthday))
			.ForMember(m => m.Company, y => y.MapFrom(m => m.Company));
		cfg.CreateMap<AndroidEmail, CommonEmail>()
			.ForMember(m => m.Address, y => y.MapFrom(m => m.Address))
			.ForMember(x => x.Label,
				y => y.MapFrom(m => _androidContactsLabelMapper.MapToLabel(m)));
		cfg.CreateMap<AndroidAddress, CommonAddress>()
			.ForMember(x => x.Country, y => y.MapFrom(m => m.Country))
			.ForMember(x => x.City, y => y.MapFrom(m => m.City))
			.ForMember(x => x.Street, y => y.MapFrom(m => m.Street))
			.ForMember(x => x.Label,
				y => y.MapFrom(m => _androidContactsLabelMapper.MapToLabel(m)));
		cfg.CreateMap<AndroidTelephone, CommonTelephone>()
			.ForMember(m => m.Number, y => y.MapFrom(m => m.Number))
			.ForMember(x => x.Label,
				y => y.MapFrom(m => _androidContactsLabelMapper.MapToLabel(m)));
	}
}

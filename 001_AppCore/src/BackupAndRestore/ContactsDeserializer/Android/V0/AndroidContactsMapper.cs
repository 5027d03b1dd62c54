/*
 * Converts deserialized Android contacts into the common contact model with an AutoMapper mapper
 * compiled once in the constructor.
 */
using App.Core.BackupAndRestore.Contacts.Android.V0;
using App.Core.BackupAndRestore.Contacts.Common;
using AutoMapper;

namespace App.Core.BackupAndRestore.ContactsDeserializer.Android.V0;

public class AndroidContactsMapper : IAndroidContactsMapper
{
	private readonly IMapper _mapper;

	public static AndroidContactsMapper Create()
	{
		// Passes a fresh AndroidContactsLabelMapper into the configuration, and the label maps
		// call it during each Map.
		return new AndroidContactsMapper(new AndroidContactsMapperConfig(new AndroidContactsLabelMapper()));
	}

	private AndroidContactsMapper(IAndroidContactsMapperConfig config)
	{
		var mapperConfiguration = new MapperConfiguration(config.Configure);
		_mapper = mapperConfiguration.CreateMapper();
	}

	public CommonContacts Map(AndroidContacts androidContacts)
	{
		return _mapper.Map<AndroidContacts, CommonContacts>(androidContacts);
	}
}

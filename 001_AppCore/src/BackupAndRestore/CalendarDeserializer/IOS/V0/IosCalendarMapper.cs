/*
 * Converts deserialized iOS calendar data into the common calendar model. The AutoMapper mapper is
 * compiled once in the constructor from IosCalendarMapperConfig and reused by each Map call.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Calendars.IOS.V0;
using AutoMapper;

namespace App.Core.BackupAndRestore.CalendarDeserializer.IOS.V0;

public class IosCalendarMapper : IIosCalendarMapper
{
	private readonly IMapper _mapper;

	public static IosCalendarMapper Create()
	{
		return new IosCalendarMapper(new IosCalendarMapperConfig());
	}

	/// <summary>
	/// Private, so callers obtain instances through Create.
	/// </summary>
	private IosCalendarMapper(IosCalendarMapperConfig config)
	{
		var mapperConfiguration = new MapperConfiguration(config.Configure);
		_mapper = mapperConfiguration.CreateMapper();
	}

	public CommonCalendars Map(IosCalendars iosCalendars)
	{
		return _mapper.Map<IosCalendars, CommonCalendars>(iosCalendars);
	}
}

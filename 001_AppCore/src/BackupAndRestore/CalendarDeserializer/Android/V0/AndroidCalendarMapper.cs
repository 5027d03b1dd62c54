/*
 * Converts deserialized Android calendar data into the common calendar model, using one AutoMapper
 * mapper built from the Android mapper configuration and reused by every Map call.
 */
using App.Core.BackupAndRestore.Calendars.Android.V0;
using App.Core.BackupAndRestore.Calendars.Common;
using AutoMapper;

namespace App.Core.BackupAndRestore.CalendarDeserializer.Android.V0;

public class AndroidCalendarMapper : IAndroidCalendarMapper
{
	private readonly IMapper _mapper;

	public static AndroidCalendarMapper Create()
	{
		return new AndroidCalendarMapper(new AndroidCalendarMapperConfig());
	}

	/// <summary>
	/// Private, so code outside this class gets an instance only through Create.
	/// </summary>
	private AndroidCalendarMapper(IAndroidCalendarMapperConfig config)
	{
		var mapperConfiguration = new MapperConfiguration(config.Configure);
		_mapper = mapperConfiguration.CreateMapper();
	}

	public CommonCalendars Map(AndroidCalendars androidCalendars)
	{
		return _mapper.Map<AndroidCalendars, CommonCalendars>(androidCalendars);
	}
}

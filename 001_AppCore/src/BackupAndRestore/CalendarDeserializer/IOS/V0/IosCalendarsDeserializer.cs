/*
 * Restores calendars from an iOS backup in two steps: the JSON text is parsed into the iOS model,
 * then the iOS mapper turns it into the common model.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Calendars.IOS.V0;
using Common.Adapter;

namespace App.Core.BackupAndRestore.CalendarDeserializer.IOS.V0;

public class IosCalendarsDeserializer : ICalendarsDeserializer
{
	private readonly IJsonConvert _jsonConvert;
	private readonly IIosCalendarMapper _iosCalendarMapper;

	public IosCalendarsDeserializer(IJsonConvert jsonConvert, IIosCalendarMapper iosCalendarMapper)
	{
		_jsonConvert = jsonConvert;
		_iosCalendarMapper = iosCalendarMapper;
	}

	public CommonCalendars DeserializeCalendars(string serializedCalendars)
	{
		// Nothing here catches errors, so any failure from the JSON converter reaches the caller.
		var calendars = _jsonConvert.DeserializeObject<IosCalendars>(serializedCalendars);
		return _iosCalendarMapper.Map(calendars);
	}
}

/*
 * Picks the calendar deserializer that matches the operating system recorded in a backup. Both
 * deserializers are built fresh on each call, but every one made by this factory shares the JSON
 * converter and platform mapper injected here.
 */
using App.Core.BackupAndRestore.CalendarDeserializer.Android.V0;
using App.Core.BackupAndRestore.CalendarDeserializer.IOS.V0;
using Common.Adapter;

namespace App.Core.BackupAndRestore.CalendarDeserializer;

public class CalendarsDeserializerFactory : ICalendarsDeserializerFactory
{
	private readonly IJsonConvert _jsonConvert;
	private readonly IIosCalendarMapper _iosCalendarMapper;
	private readonly IAndroidCalendarMapper _androidCalendarMapper;

	public CalendarsDeserializerFactory(IJsonConvert jsonConvert, IIosCalendarMapper iosCalendarMapper, IAndroidCalendarMapper androidCalendarMapper)
	{
		_iosCalendarMapper = iosCalendarMapper;
		_androidCalendarMapper = androidCalendarMapper;
		_jsonConvert = jsonConvert;
	}

	public ICalendarsDeserializer CreateCalendarDeserializer(Backup backup)
	{
		if (IsAndroidBackup(backup))
		{
			return CreateAndroidV0CalendarsDeserializer();
		}

		if (IsIosBackup(backup))
		{
			return CreateIosV0CalendarsDeserializer();
		}

		// The comparisons are exact and case-sensitive, so an OsFamily such as "iOS", "Android" or
		// null matches neither branch and ends here.
		throw new NotSupportedException();
	}

	public IosCalendarsDeserializer CreateIosV0CalendarsDeserializer()
	{
		return new IosCalendarsDeserializer(_jsonConvert, _iosCalendarMapper);
	}

	public AndroidCalendarsDeserializer CreateAndroidV0CalendarsDeserializer()
	{
		return new AndroidCalendarsDeserializer(_jsonConvert, _androidCalendarMapper);
	}

	private static bool IsIosBackup(Backup backup)
	{
		return backup.OsFamily == "ios";
	}

	private static bool IsAndroidBackup(Backup backup)
	{
		return backup.OsFamily == "android";
	}
}

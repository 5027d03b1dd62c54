/*
 * Registers the three iOS-to-common maps AutoMapper needs (the calendar list, each calendar and
 * each event), all filled by same-name member matching.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Calendars.IOS.V0;
using AutoMapper;

namespace App.Core.BackupAndRestore.CalendarDeserializer.IOS.V0;

public class IosCalendarMapperConfig : IIosCalendarMapperConfig
{
	public void Configure(IMapperConfigurationExpression cfg)
	{
		cfg.CreateMap<IosCalendars, CommonCalendars>();
		cfg.CreateMap<IosCalendar, CommonCalendar>();
		cfg.CreateMap<IosCalendarEvent, CommonCalendarEvent>();
	}
}

/*
 * Registers AutoMapper maps that turn common calendars and events into ICal model objects.
 * Requests for the interface types are routed through the concrete-type maps, so callers can ask
 * for IICalCalendar or IICalEvent and get filled concrete instances. Configure has to be applied
 * to a mapper configuration before these maps can be used.
 */
namespace App.Core.BackupAndRestore;

using System;

using AutoMapper;

using Calendars.Common;

using ICal.Model;

public class CommonCalendarsToICalCalendarsMapperConfig : ICommonCalendarsToICalCalendarsMapperConfig
{
    private const int CalendarMajorVersion = 2;

    private const int CalendarMinorVersion = 0;

    private const string CalendarTimeZone = "+00";

    public void Configure(IMapperConfigurationExpression cfg)
    {
        ConfigureCalendarMapping(cfg);
        ConfigureEventMapping(cfg);
    }

    private static void ConfigureCalendarMapping(IMapperConfigurationExpression cfg)
    {
        // An interface cannot be instantiated, so this map builds its result by running the
        // concrete ICalCalendar map through the context's mapper.
        cfg.CreateMap<CommonCalendar, IICalCalendar>()
            .ConstructUsing((x, rc) => rc.Mapper.Map<ICalCalendar>(x));

        // Version 2.0 and the "+00" time zone come from the constants, never from the source
        // calendar.
        cfg.CreateMap<CommonCalendar, ICalCalendar>()
            .ForMember(x => x.MarjorVersion, y => y.MapFrom(src => CalendarMajorVersion))
            .ForMember(x => x.MinorVersion, y => y.MapFrom(src => CalendarMinorVersion))
            .ForMember(x => x.TimeZone, y => y.MapFrom(src => CalendarTimeZone));
    }

    private static void ConfigureEventMapping(IMapperConfigurationExpression cfg)
    {
        cfg.CreateMap<CommonCalendarEvent, IICalEvent>()
            .ConstructUsing((x, rc) => rc.Mapper.Map<ICalEvent>(x));

        // Note maps to Description and Title to Summary, and the recurrence text is wrapped in a
        // new ICalRecurrenceRule.
        cfg.CreateMap<CommonCalendarEvent, ICalEvent>()
            .ForMember(x => x.Description, y => y.MapFrom(m => m.Note))
            .ForMember(x => x.Location, y => y.MapFrom(m => m.Location))
            .ForMember(x => x.Summary, y => y.MapFrom(m => m.Title))
            .ForMember(x => x.Start, y => y.MapFrom(m => m.Start))
            .ForMember(x => x.End, y => y.MapFrom(m => m.End))
            .ForMember(x => x.RecurrenceRule, y => y.MapFrom(m =>
                new ICalRecurrenceRule { Text = m.Recurrence }));
    }
}

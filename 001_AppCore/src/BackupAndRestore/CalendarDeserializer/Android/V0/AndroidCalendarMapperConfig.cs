/*
 * Registers the AutoMapper maps that carry Android version-0 calendar backup types over to the
 * shared common calendar types.
 */
using App.Core.BackupAndRestore.Calendars.Android.V0;
using App.Core.BackupAndRestore.Calendars.Common;
using AutoMapper;

namespace App.Core.BackupAndRestore.CalendarDeserializer.Android.V0
{
    public class AndroidCalendarMapperConfig : IAndroidCalendarMapperConfig
    {
        public void Configure(IMapperConfigurationExpression cfg)
        {
            // AutoMapper pairs members by name, so a property renamed on only one side needs an
            // explicit member mapping here.
            cfg.CreateMap<AndroidCalendars, CommonCalendars>();

            cfg.CreateMap<AndroidCalendar, CommonCalendar>();
            cfg.CreateMap<AndroidCalendarEvent, CommonCalendarEvent>();
        }
    }
}

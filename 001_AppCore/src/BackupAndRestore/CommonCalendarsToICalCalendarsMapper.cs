/*
 * Maps common calendar models to iCal calendar models through AutoMapper. Create builds the mapper
 * once from a configuration object, and that mapper is then reused for both single calendars and
 * whole calendar collections.
 */
using System.Collections.Generic;
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.ICal.Model;
using AutoMapper;

namespace App.Core.BackupAndRestore;

public class CommonCalendarsToICalCalendarsMapper : ICommonCalendarsToICalCalendarsMapper
{
    private readonly IMapper _mapper;

    public static CommonCalendarsToICalCalendarsMapper Create() => new(new CommonCalendarsToICalCalendarsMapperConfig());

    private CommonCalendarsToICalCalendarsMapper(ICommonCalendarsToICalCalendarsMapperConfig config)
    {
        var mapperConfig = new MapperConfiguration(config.Configure);
        _mapper = mapperConfig.CreateMapper();
    }

    public IICalCalendar Map(CommonCalendar commonCalendar) => _mapper.Map<CommonCalendar, IICalCalendar>(commonCalendar);

    /// <summary>
    /// The collection overload maps only the Calendars sequence held by the wrapper.
    /// </summary>
    public IEnumerable<IICalCalendar> Map(CommonCalendars commonCalendars) => _mapper.Map<IEnumerable<CommonCalendar>, IEnumerable<IICalCalendar>>(commonCalendars.Calendars);
}

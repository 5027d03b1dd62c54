/*
 * Converts calendars from the common model to the iCal model, either a single calendar or a whole
 * collection.
 */
using System.Collections.Generic;
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.ICal.Model;

namespace App.Core.BackupAndRestore;

public interface ICommonCalendarsToICalCalendarsMapper
{
    IICalCalendar Map(CommonCalendar commonCalendar);
    IEnumerable<IICalCalendar> Map(CommonCalendars commonCalendars);
}

/*
 * Read-only calendar model for iCalendar output: a major and minor version pair, one time zone
 * string and the events.
 */
using Common.Infrastructure;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.ICal.Model
{
    [NoIocRegistrationRequired]
    public interface IICalCalendar
    {
        uint MarjorVersion { get; }

        uint MinorVersion { get; }

        string TimeZone { get; }

        IEnumerable<IICalEvent> Events { get; }
    }
}

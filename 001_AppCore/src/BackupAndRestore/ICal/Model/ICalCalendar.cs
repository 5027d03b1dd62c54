/*
 * Settable data for one calendar that the tree factory reads: version numbers, time zone text and
 * the events.
 */
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.ICal.Model
{
    public class ICalCalendar : IICalCalendar
    {
        public uint MarjorVersion { get; set; }
        public uint MinorVersion { get; set; }
        public IEnumerable<IICalEvent> Events { get; set; }
        public string TimeZone { get; set; }
    }
}

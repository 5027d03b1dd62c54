/*
 * Settable data for one event; the tree factory maps each field to a property, and maps the
 * recurrence rule only when its text is non-empty.
 */
using System;

namespace App.Core.BackupAndRestore.ICal.Model
{
    public class ICalEvent : IICalEvent
    {
        public string Description { get; set; }

        public string Location { get; set; }

        public string Summary { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public IICalRecurrenceRule RecurrenceRule { get; set; }
    }
}

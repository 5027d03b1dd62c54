/*
 * Read-only event model for iCalendar output, holding description, location and summary text,
 * start and end times, and a recurrence rule.
 */
using Common.Infrastructure;
using System;

namespace App.Core.BackupAndRestore.ICal.Model
{
    [NoIocRegistrationRequired]
    public interface IICalEvent
    {
        string Description { get; }

        string Location { get; }

        string Summary { get; }

        DateTime Start { get; }

        DateTime End { get; }

        IICalRecurrenceRule RecurrenceRule { get; }
    }
}

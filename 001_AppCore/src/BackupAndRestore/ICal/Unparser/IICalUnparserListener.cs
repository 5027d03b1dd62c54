/*
 * Receives enter and leave callbacks for each kind of iCalendar context and writes output through
 * the writer it is passed. There is one overload pair per context type, so a handler knows exactly
 * which part is open: the calendar object, the version, the time zone, an event, or one event
 * property. Implementations must supply every pair, including ones that write nothing.
 */
using App.Core.BackupAndRestore.ICal.Unparser.Contexts;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.ICal.Unparser
{
    public interface IICalUnparserListener
    {
        void EnterContext(CalendarObjectContext context, IInternetMessageFormatWriter writer);

        void LeaveContext(CalendarObjectContext context, IInternetMessageFormatWriter writer);

        /// <summary>
        /// The version context corresponds to the MarjorVersion and MinorVersion values on
        /// IICalCalendar.
        /// </summary>
        void EnterContext(VersionContext context, IInternetMessageFormatWriter writer);

        void LeaveContext(VersionContext context, IInternetMessageFormatWriter writer);

        /// <summary>
        /// The event property contexts that follow match the IICalEvent members: description,
        /// start, end, location, summary and recurrence rule.
        /// </summary>
        void EnterContext(EventComponentContext context, IInternetMessageFormatWriter writer);

        void LeaveContext(EventComponentContext context, IInternetMessageFormatWriter writer);

        void EnterContext(EventDescriptionPropertyContext context, IInternetMessageFormatWriter writer);

        void LeaveContext(EventDescriptionPropertyContext context, IInternetMessageFormatWriter writer);

        void EnterContext(EventStartPropertyContext context, IInternetMessageFormatWriter writer);

        void LeaveContext(EventStartPropertyContext context, IInternetMessageFormatWriter writer);

        void EnterContext(EventEndPropertyContext context, IInternetMessageFormatWriter writer);

        void LeaveContext(EventEndPropertyContext context, IInternetMessageFormatWriter writer);

        void EnterContext(EventLocationPropertyContext context, IInternetMessageFormatWriter writer);

        void LeaveContext(EventLocationPropertyContext context, IInternetMessageFormatWriter writer);

        void EnterContext(EventSummaryPropertyContext context, IInternetMessageFormatWriter writer);

        void LeaveContext(EventSummaryPropertyContext context, IInternetMessageFormatWriter writer);

        void EnterContext(EventRecurrenceRulePropertyContext context, IInternetMessageFormatWriter writer);

        void LeaveContext(EventRecurrenceRulePropertyContext context, IInternetMessageFormatWriter writer);

        /// <summary>
        /// The time zone context corresponds to the single TimeZone string on IICalCalendar.
        /// </summary>
        void EnterContext(TimeZoneContext context, IInternetMessageFormatWriter writer);

        void LeaveContext(TimeZoneContext context, IInternetMessageFormatWriter writer);
    }
}

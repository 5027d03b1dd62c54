/*
 * Writes iCalendar lines as the unparser walks the context tree. For each node it writes a name, a
 * colon and a value through the writer, then calls Flush. Only the calendar and event contexts
 * also override Leave, to write their END lines. Every leaf property writes only on enter and
 * falls back to the base class's empty leave handler.
 */
using App.Core.BackupAndRestore.ICal.Unparser.Contexts;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System.Globalization;

namespace App.Core.BackupAndRestore.ICal.Unparser
{
    public class ICalUnparserListener : BaseICalUnparserListener
    {
        private const string Period = ".";
        private const string Colon = ":";
        private const string Begin = "BEGIN";
        private const string End = "END";
        private const string VCalendar = "VCALENDAR";
        private const string Version = "VERSION";

        private const string VEvent = "VEVENT";
        private const string Description = "DESCRIPTION";
        private const string Dtstart = "DTSTART";
        private const string Dtend = "DTEND";

        /// <summary>
        /// Custom .NET pattern: four-digit year, two-digit month and day, a literal T, 24-hour
        /// hours, minutes and seconds, then a literal Z. It is applied with the invariant culture,
        /// so the digits do not depend on the machine's culture settings.
        /// </summary>
        private const string DateTimeFormat = "yyyyMMddTHHmmssZ";

        private const string Location = "LOCATION";
        private const string Summary = "SUMMARY";

        private const string TimeZone = "TZ";

        /// <summary>
        /// For a calendar with one event, the output sequence is BEGIN:VCALENDAR, VERSION, TZ,
        /// BEGIN:VEVENT, the event's properties, END:VEVENT and END:VCALENDAR, each written and
        /// then flushed.
        /// </summary>
        public override void EnterContext(CalendarObjectContext context, IInternetMessageFormatWriter writer)
        {
            writer.Write(Begin);
            writer.Write(Colon);
            writer.Write(VCalendar);
            writer.Flush();
        }

        public override void LeaveContext(CalendarObjectContext context, IInternetMessageFormatWriter writer)
        {
            writer.Write(End);
            writer.Write(Colon);
            writer.Write(VCalendar);
            writer.Flush();
        }

        public override void EnterContext(VersionContext context, IInternetMessageFormatWriter writer)
        {
            writer.Write(Version);
            writer.Write(Colon);
            // Major 2 and Minor 0 produce 2, a period and 0, giving VERSION:2.0.
            writer.Write(context.Major.ToString());
            writer.Write(Period);
            writer.Write(context.Minor.ToString());
            writer.Flush();
        }

        public override void EnterContext(TimeZoneContext context, IInternetMessageFormatWriter writer)
        {
            // The property name written is TZ, followed by the time zone text exactly as the
            // context holds it.
            writer.Write(TimeZone);
            writer.Write(Colon);
            writer.Write(context.TimeZone);
            writer.Flush();
        }

        /// <summary>
        /// The event BEGIN and END lines bracket that event's properties, because the unparser
        /// visits those children between these two calls.
        /// </summary>
        public override void EnterContext(EventComponentContext context, IInternetMessageFormatWriter writer)
        {
            writer.Write(Begin);
            writer.Write(Colon);
            writer.Write(VEvent);
            writer.Flush();
        }

        public override void LeaveContext(EventComponentContext context, IInternetMessageFormatWriter writer)
        {
            writer.Write(End);
            writer.Write(Colon);
            writer.Write(VEvent);
            writer.Flush();
        }

        public override void EnterContext(EventDescriptionPropertyContext context, IInternetMessageFormatWriter writer)
        {
            writer.Write(Description);
            writer.Write(Colon);
            writer.Write(context.Description);
            writer.Flush();
        }

        public override void EnterContext(EventStartPropertyContext context, IInternetMessageFormatWriter writer)
        {
            writer.Write(Dtstart);
            writer.Write(Colon);
            // Uses the same pattern and culture as DTEND, so start and end values share one
            // layout.
            writer.Write(context.Start.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
            writer.Flush();
        }

        public override void EnterContext(EventEndPropertyContext context, IInternetMessageFormatWriter writer)
        {
            writer.Write(Dtend);
            writer.Write(Colon);
            writer.Write(context.End.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
            writer.Flush();
        }

        public override void EnterContext(EventLocationPropertyContext context, IInternetMessageFormatWriter writer)
        {
            writer.Write(Location);
            writer.Write(Colon);
            writer.Write(context.Location);
            writer.Flush();
        }

        public override void EnterContext(EventSummaryPropertyContext context, IInternetMessageFormatWriter writer)
        {
            writer.Write(Summary);
            writer.Write(Colon);
            writer.Write(context.Summary);
            writer.Flush();
        }

        public override void EnterContext(EventRecurrenceRulePropertyContext context,
            IInternetMessageFormatWriter writer)
        {
            // Unlike the other property names, RRULE is an inline literal rather than a constant;
            // the rule text follows it unchanged.
            writer.Write("RRULE");
            writer.Write(Colon);
            writer.Write(context.Text);
            writer.Flush();
        }
    }
}

/*
 * Converts a calendar model into the context tree the unparser walks. The root gets a version
 * property, then a time zone property, then one event component per event. Each event component
 * holds description, summary, location, start and end properties, plus a recurrence rule property
 * when one is present. The order of the Add calls is the order of the lines in the output, because
 * every container keeps insertion order.
 */
using App.Core.BackupAndRestore.ICal.Model;
using App.Core.BackupAndRestore.ICal.Unparser.Contexts;

namespace App.Core.BackupAndRestore.ICal.Unparser
{
    public class ICalParseTreeFactory : IICalParseTreeFactory
    {
        public IICalContext CreateICalParseTree(IICalCalendar iCalCalendar)
        {
            var calendarObjectContext = new CalendarObjectContext();

            // Version is added before time zone, so VERSION precedes TZ. Both are properties, so
            // they precede all events regardless of the order of these three calls.
            AddCalendarVersion(calendarObjectContext, iCalCalendar);
            AddTimeZone(calendarObjectContext, iCalCalendar);
            AddClandarEvents(calendarObjectContext, iCalCalendar);

            return calendarObjectContext;
        }

        private static void AddClandarEvents(CalendarObjectContext calendarObjectContext,
            IICalCalendar iCalCalendar)
        {
            // Events are enumerated once, in their own order, and each one becomes exactly one
            // component. An empty sequence yields a calendar holding only the two properties.
            foreach (var iCalEvent in iCalCalendar.Events)
            {
                AddCalendarEvent(iCalEvent, calendarObjectContext);
            }
        }

        private static void AddCalendarEvent(IICalEvent iCalEvent,  CalendarObjectContext calendarObjectContext)
        {
            var eventComponent = new EventComponentContext();

            // These calls fix the line order inside every event: DESCRIPTION, SUMMARY, LOCATION,
            // DTSTART, DTEND, then RRULE if present.
            AddEventDescription(eventComponent, iCalEvent);
            AddEventSummary(eventComponent, iCalEvent);
            AddEventLocation(eventComponent, iCalEvent);
            AddEventStart(eventComponent, iCalEvent);
            AddEventEnd(eventComponent, iCalEvent);
            AddEventRecurrenceRule(eventComponent, iCalEvent);

            calendarObjectContext.AddComponent(eventComponent);
        }

        private static void AddEventRecurrenceRule(EventComponentContext eventComponentContext,
            IICalEvent? iCalEvent)
        {
            // A null rule, null text or empty text adds no recurrence property, so that event has
            // no RRULE line at all.
            if (!string.IsNullOrEmpty(iCalEvent?.RecurrenceRule?.Text))
            {
                eventComponentContext.AddProperty(new EventRecurrenceRulePropertyContext {Text = iCalEvent.RecurrenceRule.Text});
            }
        }

        private static void AddEventDescription(EventComponentContext eventComponentContext,
            IICalEvent iCalEvent)
        {
            // Description, summary and location properties are added whatever their values,
            // including null or empty, so every event carries all three.
            eventComponentContext.AddProperty(new EventDescriptionPropertyContext
                {Description = iCalEvent.Description});
        }

        private static void AddEventSummary(EventComponentContext eventComponentContext,
            IICalEvent iCalEvent)
        {
            eventComponentContext.AddProperty(new EventSummaryPropertyContext{Summary = iCalEvent.Summary});
        }

        private static void AddEventLocation(EventComponentContext eventComponentContext, IICalEvent iCalEvent)
        {
            eventComponentContext.AddProperty(new EventLocationPropertyContext
                {Location = iCalEvent.Location});
        }

        private static void AddEventStart(EventComponentContext eventComponentContext, IICalEvent iCalEvent)
        {
            eventComponentContext.AddProperty(new EventStartPropertyContext
                {Start = iCalEvent.Start});
        }

        private static void AddEventEnd(EventComponentContext eventComponentContext,
            IICalEvent iCalEvent)
        {
            eventComponentContext.AddProperty(new EventEndPropertyContext
                {End = iCalEvent.End});
        }

        private static void AddCalendarVersion(CalendarObjectContext calendarObjectContext,
            IICalCalendar iCalCalendar)
        {
            // Copies MarjorVersion and MinorVersion from the model unchanged into the version
            // node's Major and Minor.
            calendarObjectContext.AddProperty(new VersionContext
                {Major = iCalCalendar.MarjorVersion, Minor = iCalCalendar.MinorVersion});
        }

        private static void AddTimeZone(CalendarObjectContext calendarObjectContext,
            IICalCalendar iCalCalendar)
        {
            calendarObjectContext.AddProperty(new TimeZoneContext
                { TimeZone = iCalCalendar.TimeZone});
        }
    }
}

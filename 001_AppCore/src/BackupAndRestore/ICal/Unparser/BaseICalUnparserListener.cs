/*
 * Supplies an empty enter handler and an empty leave handler for every context type, one overload
 * pair per type, so a listener subclass overrides only the handlers that must write output. Each
 * context passes itself to the overload for its own class, so the compiler picks the handler by
 * static type with no casts or type checks. The unparser calls Enter before visiting a node's
 * children and Leave after them. A new context type needs its own pair of overloads here before a
 * context can dispatch to it.
 */
using App.Core.BackupAndRestore.ICal.Unparser.Contexts;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.ICal.Unparser
{
    public class BaseICalUnparserListener : IICalUnparserListener
    {
        /// <summary>
        /// The calendar handlers bracket the whole document: Enter runs before the first calendar
        /// property and Leave after the last event component.
        /// </summary>
        public virtual void EnterContext(CalendarObjectContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void LeaveContext(CalendarObjectContext context, IInternetMessageFormatWriter writer)
        {
        }

        /// <summary>
        /// Version, time zone and every event property have no children, so their Enter and Leave
        /// calls run back to back.
        /// </summary>
        public virtual void EnterContext(VersionContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void LeaveContext(VersionContext context, IInternetMessageFormatWriter writer)
        {
        }

        /// <summary>
        /// The event handlers bracket one event's properties, which are visited between these two
        /// calls.
        /// </summary>
        public virtual void EnterContext(EventComponentContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void LeaveContext(EventComponentContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void EnterContext(EventDescriptionPropertyContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void LeaveContext(EventDescriptionPropertyContext context, IInternetMessageFormatWriter writer)
        {
        }


        public virtual void EnterContext(EventStartPropertyContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void LeaveContext(EventStartPropertyContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void EnterContext(EventEndPropertyContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void LeaveContext(EventEndPropertyContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void EnterContext(EventLocationPropertyContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void LeaveContext(EventLocationPropertyContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void EnterContext(EventSummaryPropertyContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void LeaveContext(EventSummaryPropertyContext context, IInternetMessageFormatWriter writer)
        {
        }

        /// <summary>
        /// The recurrence rule handlers run only for events whose rule text was non-empty, because
        /// the factory creates no node of this type otherwise.
        /// </summary>
        public virtual void EnterContext(EventRecurrenceRulePropertyContext context,
            IInternetMessageFormatWriter writer)
        {
        }

        public virtual void LeaveContext(EventRecurrenceRulePropertyContext context,
            IInternetMessageFormatWriter writer)
        {
        }

        /// <summary>
        /// The time zone handlers run once per calendar, right after the version handlers and
        /// before any event handler.
        /// </summary>
        public virtual void EnterContext(TimeZoneContext context, IInternetMessageFormatWriter writer)
        {
        }

        public virtual void LeaveContext(TimeZoneContext context, IInternetMessageFormatWriter writer)
        {
        }
    }
}

/*
 * Leaf node holding the rule text copied from the event. The factory creates it only when that
 * text is non-empty, so events without a rule produce no RRULE line.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.ICal.Unparser.Contexts
{
    public class EventRecurrenceRulePropertyContext : EventPropertyContext
    {
        public string? Text { get; set; }

        public override IEnumerable<IICalContext> Children => Enumerable.Empty<IICalContext>();

        public override void EnterContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer)
        {
            listener.EnterContext(this, writer);
        }

        public override void LeaveContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer)
        {
            listener.LeaveContext(this, writer);
        }
    }
}

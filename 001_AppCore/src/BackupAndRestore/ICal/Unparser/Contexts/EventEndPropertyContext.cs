/*
 * Leaf node carrying an event's end time as a DateTime. The listener turns it into text on enter,
 * using an invariant-culture date-time pattern. It has no children, so its leave call follows its
 * enter call directly.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.ICal.Unparser.Contexts
{
    public class EventEndPropertyContext : EventPropertyContext
    {
        public DateTime End { get; set; }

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

/*
 * Leaf node carrying an event's location text, which may be null. It has no children, so the
 * listener writes the LOCATION line on enter, and the empty base handler runs on leave.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.ICal.Unparser.Contexts
{
    public class EventLocationPropertyContext : EventPropertyContext
    {
        public string? Location { get; set; }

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

/*
 * Calendar-level leaf holding the time zone text. It is added right after the version, so the
 * listener's TZ line follows the VERSION line and precedes all events.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.ICal.Unparser.Contexts
{
    public class TimeZoneContext : CalendarPropertyContext
    {
        public string? TimeZone { get; set; }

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

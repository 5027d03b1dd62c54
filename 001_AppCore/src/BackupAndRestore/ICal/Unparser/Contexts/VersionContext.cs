/*
 * Calendar-level leaf holding the major and minor version numbers. The listener joins them with a
 * period, so Major 2 and Minor 0 give VERSION:2.0. It has no children, so only its enter handler
 * writes output.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.ICal.Unparser.Contexts
{
    public class VersionContext : CalendarPropertyContext
    {
        public uint Major { get; set; }

        public uint Minor { get; set; }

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

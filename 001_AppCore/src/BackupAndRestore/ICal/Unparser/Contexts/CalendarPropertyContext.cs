/*
 * Base for calendar-level properties such as version and time zone. The root keeps these in a
 * separate list, which is unparsed before the components.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.ICal.Unparser.Contexts
{
    public abstract class CalendarPropertyContext : IICalContext
    {
        public abstract IEnumerable<IICalContext> Children { get; }

        public abstract void EnterContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer);

        public abstract void LeaveContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer);
    }
}

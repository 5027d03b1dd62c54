/*
 * Base for the leaf properties an event holds. Only subclasses of this type can be added to an
 * event component, which keeps calendar-level properties out of events.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.ICal.Unparser.Contexts
{
    public abstract class EventPropertyContext : IICalContext
    {
        public abstract IEnumerable<IICalContext> Children { get; }
        public abstract void EnterContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer);
        public abstract void LeaveContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer);
    }
}

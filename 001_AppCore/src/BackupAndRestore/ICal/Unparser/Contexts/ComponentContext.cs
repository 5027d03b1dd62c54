/*
 * Base for the components the root context holds. Subclasses supply their own children and must
 * call the listener overload matching their concrete type.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.ICal.Unparser.Contexts
{
    public abstract class ComponentContext : IICalContext
    {
        public abstract IEnumerable<IICalContext> Children { get; }

        public abstract void EnterContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer);

        public abstract void LeaveContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer);
    }
}

/*
 * Node of the tree used to write iCalendar text. Each node has enter and leave hooks that receive
 * the listener and the writer, and it exposes the child nodes beneath it.
 */
using Common.Infrastructure;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.ICal.Unparser
{
    [NoIocRegistrationRequired]
    public interface IICalContext
    {
        void EnterContext(IICalUnparserListener listener, InternetMessageFormatWriter.IInternetMessageFormatWriter writer);

        void LeaveContext(IICalUnparserListener listener, InternetMessageFormatWriter.IInternetMessageFormatWriter writer);

        IEnumerable<IICalContext> Children { get; }
    }
}

/*
 * Structured value of a content line, derived from ValueContext so it can fill
 * ContentLineContext.Value. Children puts the head wrapper before the tail wrappers. The listener
 * writes a colon on entering and a semicolon before each tail, so five components whose heads are
 * Doe, Jane and three empty texts come out as :Doe;Jane;;;
 */
using System.Collections.Generic;
using System.Linq;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class ListValueContext : ValueContext
    {
        public ListValueContext(ListHeadValueContext head, IEnumerable<ListTailValueContext> tail)
        {
            Head = head;
            Tail = tail;
        }

        public ListHeadValueContext Head { get; }

        public IEnumerable<ListTailValueContext> Tail { get; }

        public override IEnumerable<IVCardContext> Children
        {
            get { return new IVCardContext[] { Head }.Concat(Tail); }
        }

        public override void EnterContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            vCardUnparserListener.EnterContext(this, internetMessageFormatWriter);
        }

        public override void LeaveContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            vCardUnparserListener.LeaveContext(this, internetMessageFormatWriter);
        }
    }
}

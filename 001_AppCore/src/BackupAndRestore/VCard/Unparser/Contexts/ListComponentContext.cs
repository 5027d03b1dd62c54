/*
 * One component of a structured value, made of a head text and any number of tail texts. Children
 * puts the head before the tails. VCardUnparserListener writes the head bare and each tail after a
 * comma, so a head of home with tails a and b comes out as home,a,b.
 */
using System.Collections.Generic;
using System.Linq;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class ListComponentContext : IVCardContext
    {
        public ListComponentContext(ListComponentHeadContext head, IEnumerable<ListComponentTailContext> tail)
        {
            Head = head;
            Tail = tail;
        }

        public ListComponentHeadContext Head { get; }
        public IEnumerable<ListComponentTailContext> Tail { get; }

        public IEnumerable<IVCardContext> Children
        {
            // Tail is enumerated again each time Children is read.
            get { return new IVCardContext[] { Head }.Concat(Tail); }
        }

        public void EnterContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            vCardUnparserListener.EnterContext(this, internetMessageFormatWriter);
        }

        public void LeaveContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            vCardUnparserListener.LeaveContext(this, internetMessageFormatWriter);
        }
    }
}

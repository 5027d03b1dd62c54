/*
 * Leaf node holding the first text of a list component. It has no children. VCardUnparserListener
 * writes its escaped text with no separator in front, which is what sets it apart from
 * ListComponentTailContext.
 */
using System.Collections.Generic;
using System.Linq;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class ListComponentHeadContext : IVCardContext
    {
        public ListComponentHeadContext(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public IEnumerable<IVCardContext> Children
        {
            // Empty children end the unparser's recursion at this node.
            get { return Enumerable.Empty<IVCardContext>(); }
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

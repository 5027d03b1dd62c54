/*
 * Leaf node holding one text after the first in a list component. It has no children.
 * VCardUnparserListener writes a comma and then its escaped text, so every tail is separated from
 * the text before it.
 */
using System.Collections.Generic;
using System.Linq;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class ListComponentTailContext : IVCardContext
    {
        public ListComponentTailContext(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public IEnumerable<IVCardContext> Children
        {
            // No children, so the recursion stops here.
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

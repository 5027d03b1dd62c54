/*
 * Leaf node holding a content line's property name, such as EMAIL from VCardPropertyNameProvider.
 * It has no children. VCardUnparserListener writes its escaped text directly, after the group and
 * its period when a group is present.
 */
using System.Collections.Generic;
using System.Linq;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class NameContext : IVCardContext
    {
        public NameContext(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public IEnumerable<IVCardContext> Children
        {
            // No children, so the walk goes straight to LeaveContext.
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

/*
 * Wraps the first list component of a structured value. Its only child is that component, so the
 * unparser goes from here into the component's head and tails. VCardUnparserListener overrides no
 * hook for this type, while ListTailValueContext gets a semicolon in front of its component.
 */
using System.Collections.Generic;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class ListHeadValueContext : IVCardContext
    {
        public ListHeadValueContext(ListComponentContext listComponent)
        {
            ListComponent = listComponent;
        }

        public ListComponentContext ListComponent { get; }

        public IEnumerable<IVCardContext> Children
        {
            get { return new[] { ListComponent }; }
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

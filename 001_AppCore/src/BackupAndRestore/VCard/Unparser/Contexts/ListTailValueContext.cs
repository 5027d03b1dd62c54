/*
 * Wraps one list component after the first in a structured value. Its only child is that
 * component. On entering, VCardUnparserListener writes a semicolon first, which separates the
 * fields of values such as N and ADR.
 */
using System.Collections.Generic;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class ListTailValueContext : IVCardContext
    {
        public ListTailValueContext(ListComponentContext listComponent)
        {
            ListComponent = listComponent;
        }

        public ListComponentContext ListComponent { get; }

        public IEnumerable<IVCardContext> Children
        {
            // A null component still appears here and is skipped by the unparser's null check.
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

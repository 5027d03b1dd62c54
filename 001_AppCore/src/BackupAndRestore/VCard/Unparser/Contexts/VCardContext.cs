/*
 * A parse-tree node for one vCard whose children are its content lines in the order given;
 * entering and leaving only pass the node and the writer to the listener's overloads for this
 * type, which write anything that frames the card.
 */
using System.Collections.Generic;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    /// <summary>
    /// One vCard (BEGIN to END) made of its content lines.
    /// </summary>
    public class VCardContext : IVCardContext
    {
        public VCardContext(IEnumerable<ContentLineContext> contentLines)
        {
            ContentLines = contentLines;
        }

        public IEnumerable<ContentLineContext> ContentLines { get; }

        public IEnumerable<IVCardContext> Children
        {
            // Returns the constructor's sequence unchanged; a lazy sequence is enumerated again on
            // each read.
            get { return ContentLines; }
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

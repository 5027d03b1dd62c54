/*
 * The tree's root node, whose children are the vCards in the order given; like the other contexts
 * it writes nothing itself, and entering or leaving only pass the node and the writer to the
 * listener.
 */
using System.Collections.Generic;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    /// <summary>
    /// The root of a vCard file: one vCard per contact, written one after another.
    /// </summary>
    public class VCardEntityContext : IVCardContext
    {
        public VCardEntityContext(IEnumerable<VCardContext> vCards)
        {
            VCards = vCards;
        }

        public IEnumerable<VCardContext> VCards { get; }

        public IEnumerable<IVCardContext> Children
        {
            // Returns the constructor's sequence unchanged; an empty one yields a root with no
            // children.
            get { return VCards; }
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

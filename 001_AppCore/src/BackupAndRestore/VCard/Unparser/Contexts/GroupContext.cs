/*
 * Leaf node carrying a content line's group label. It has no children, so the unparser only calls
 * the listener's enter and leave hooks for it; VCardUnparserListener writes the escaped text
 * followed by a period.
 */
using System.Collections.Generic;
using System.Linq;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class GroupContext : IVCardContext
    {
        /// <summary>
        /// Text is kept as given; escaping happens later, in the listener.
        /// </summary>
        public GroupContext(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public IEnumerable<IVCardContext> Children
        {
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

using System.Collections.Generic;
using System.Linq;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    /// <summary>
    /// The value of a content line, written after the parameters; text and list values derive
    /// from it.
    /// </summary>
    public abstract class ValueContext : IVCardContext
    {
        public virtual IEnumerable<IVCardContext> Children
        {
            get { return Enumerable.Empty<IVCardContext>(); }
        }

        public virtual void EnterContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            vCardUnparserListener.EnterContext(this, internetMessageFormatWriter);
        }

        public virtual void LeaveContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            vCardUnparserListener.LeaveContext(this, internetMessageFormatWriter);
        }
    }
}

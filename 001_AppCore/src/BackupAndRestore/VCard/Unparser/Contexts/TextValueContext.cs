/*
 * A leaf value node carrying one text string; it keeps the empty Children of ValueContext but
 * overrides Enter and Leave so that `this` has this type and the listener call binds to its most
 * specific overload.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class TextValueContext : ValueContext
    {
        public TextValueContext(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override void EnterContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            vCardUnparserListener.EnterContext(this, internetMessageFormatWriter);
        }

        public override void LeaveContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            vCardUnparserListener.LeaveContext(this, internetMessageFormatWriter);
        }
    }
}

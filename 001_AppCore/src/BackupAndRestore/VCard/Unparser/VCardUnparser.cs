/*
 * Turns a context tree into text by walking it depth first and letting a listener write each node.
 * Unparse makes one writer from the factory, shares it with every listener call in the walk, and
 * returns whatever text that writer holds once the root's LeaveContext has run.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser
{
    public class VCardUnparser : IVCardUnparser
    {
        private readonly IInternetMessageFormatWriterFactory _internetMessageFormatWriterFactory;

        public VCardUnparser(IInternetMessageFormatWriterFactory internetMessageFormatWriterFactory)
        {
            _internetMessageFormatWriterFactory = internetMessageFormatWriterFactory;
        }

        public string Unparse(IVCardContext vCardContext, IVCardUnparserListener vCardUnparserListener)
        {
            IInternetMessageFormatWriter internetMessageFormatWriter =
                _internetMessageFormatWriterFactory.CreateWriter();

            UnparseInternal(vCardContext, vCardUnparserListener, internetMessageFormatWriter);

            return internetMessageFormatWriter.GetText();
        }

        private static void UnparseInternal(IVCardContext vCardContext, IVCardUnparserListener vCardUnparserListener,
            IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            // The parent's enter hook runs before all its children and its leave hook after all of
            // them, so a listener can open and close a construct around its contents.
            vCardContext.EnterContext(vCardUnparserListener, internetMessageFormatWriter);

            foreach (IVCardContext rule in vCardContext.Children)
            {
                // Null children, such as the absent group and parameters of most content lines,
                // are skipped rather than visited.
                if (rule != null)
                {
                    UnparseInternal(rule, vCardUnparserListener, internetMessageFormatWriter);
                }
            }

            vCardContext.LeaveContext(vCardUnparserListener, internetMessageFormatWriter);
        }
    }
}

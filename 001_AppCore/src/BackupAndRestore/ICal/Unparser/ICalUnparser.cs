/*
 * Walks a context tree depth first and lets a listener turn each node into text. A single writer,
 * obtained from the factory on each Unparse call, is shared by the whole walk, and its collected
 * text is returned once the root has been left.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.ICal.Unparser
{
    public class ICalUnparser : IICalUnparser

    {
        private readonly IInternetMessageFormatWriterFactory _internetMessageFormatWriterFactory;

        public ICalUnparser(IInternetMessageFormatWriterFactory internetMessageFormatWriterFactory)
        {
            _internetMessageFormatWriterFactory = internetMessageFormatWriterFactory;
        }

        /// <summary>
        /// The writer is not stored in a field, so each call passes its own writer down the
        /// recursion and reads the text only after the walk has finished.
        /// </summary>
        public string Unparse(IICalContext iCalContext, IICalUnparserListener iCalUnparserListener)
        {
            var internetMessageFormatWriter = _internetMessageFormatWriterFactory.CreateWriter();
            UnparseInternal(iCalContext, iCalUnparserListener, internetMessageFormatWriter);
            return internetMessageFormatWriter.GetText();
        }

        private static void UnparseInternal(IICalContext iCalContext, IICalUnparserListener iCalUnparserListener,
            IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            // Enter runs before any child and Leave after all of them, so BEGIN lines come before
            // the nested content and END lines after it.
            iCalContext.EnterContext(iCalUnparserListener, internetMessageFormatWriter);

            foreach (var childIcalContext in iCalContext.Children)
            {
                // Null children are skipped, not visited, so they produce no output.
                if (childIcalContext != null)
                {
                    UnparseInternal(childIcalContext, iCalUnparserListener, internetMessageFormatWriter);
                }
            }

            iCalContext.LeaveContext(iCalUnparserListener, internetMessageFormatWriter);
        }
    }
}

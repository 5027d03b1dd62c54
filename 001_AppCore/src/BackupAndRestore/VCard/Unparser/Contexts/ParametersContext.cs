/*
 * A parse-tree node holding a content line's parameters; its children are exactly those
 * parameters, and entering or leaving it only hands the node and the writer to the listener, so
 * any text for it comes from the listener's overload for this type.
 */
using System.Collections.Generic;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    /// <summary>
    /// The parameters of a content line, each writing its own leading semicolon.
    /// </summary>
    public class ParametersContext : IVCardContext
    {
        public ParametersContext(IEnumerable<ParameterContext> parameters)
        {
            Parameters = parameters;
        }

        public IEnumerable<ParameterContext> Parameters { get; }

        public IEnumerable<IVCardContext> Children
        {
            // Returns the sequence given to the constructor, so a lazily built one is enumerated
            // again on each read.
            get { return Parameters; }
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

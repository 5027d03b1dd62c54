/*
 * Node of the vCard parse tree, given the unparser listener and the output writer each time it is
 * entered and left.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using Common.Infrastructure;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.VCard.Unparser
{
    [NoIocRegistrationRequired]
    public interface IVCardContext
    {
        /// <summary>
        /// Sub-nodes, through which the rest of the tree below this node is reached.
        /// </summary>
        IEnumerable<IVCardContext> Children { get; } 

        void EnterContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter);
    }
}

/*
 * Turns one contact, or several, into the root node of a vCard parse tree.
 */
using App.Core.BackupAndRestore.VCard.Model;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.VCard.Unparser
{
    public interface IVCardParseTreeFactory
    {
        IVCardContext CreateVCardParseTree(IVCardContact vCardContact);

        IVCardContext CreateVCardParseTree(IEnumerable<IVCardContact> vCardContacts);
    }
}

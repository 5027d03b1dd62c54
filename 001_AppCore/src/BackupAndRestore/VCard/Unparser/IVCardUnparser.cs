/*
 * Renders a parse tree as a string, with the listener receiving each node and a writer.
 */
namespace App.Core.BackupAndRestore.VCard.Unparser
{
    public interface IVCardUnparser
    {
        string Unparse(IVCardContext vCardContext, IVCardUnparserListener vCardUnparserListener);
    }
}

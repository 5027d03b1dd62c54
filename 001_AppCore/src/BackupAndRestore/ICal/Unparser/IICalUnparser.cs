/*
 * Walks a context tree with a listener and returns the text produced.
 */
namespace App.Core.BackupAndRestore.ICal.Unparser
{
    public interface IICalUnparser
    {
        string Unparse(IICalContext iCalContext, IICalUnparserListener iCalUnparserListener);
    }
}

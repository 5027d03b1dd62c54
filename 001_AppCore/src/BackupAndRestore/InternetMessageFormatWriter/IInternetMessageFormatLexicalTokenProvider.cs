/*
 * Supplies the space, CRLF and line-fold tokens used when writing Internet Message Format text.
 */
namespace App.Core.BackupAndRestore.InternetMessageFormatWriter
{
    public interface IInternetMessageFormatLexicalTokenProvider
    {
        string Space { get; }
        string Crlf { get; }
        string LineFold { get; }
    }
}

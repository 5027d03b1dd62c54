/*
 * Supplies the space, the CRLF line end and the fold sequence, which is CRLF followed by one
 * space.
 */
namespace App.Core.BackupAndRestore.InternetMessageFormatWriter;

public class InternetMessageFormatLexicalTokenProvider : IInternetMessageFormatLexicalTokenProvider
{
    public string Space { get; } = " ";
    public string Crlf { get; } = "\r\n";
    public string LineFold { get; } = "\r\n" + " ";
}

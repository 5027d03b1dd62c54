/*
 * Builds multi-line text by buffering pieces in _content until Flush. Flush folds the buffered
 * logical line, appends it and a CRLF to the string builder, then clears the buffer.
 * WriteLogicalLine is Write followed by Flush. GetText returns only what has been flushed, so
 * content still pending in the buffer is missing from it.
 */
using App.Core.Adapter;

namespace App.Core.BackupAndRestore.InternetMessageFormatWriter;

public class InternetMessageFormatWriter : IInternetMessageFormatWriter
{
    public const int MaxPhysicalLineLength = 78;

    private readonly IStringBuilder _stringBuilder;
    private readonly IInternetMessageFormatLexicalTokenProvider _internetMessageFormatLexicalTokenProvider;
    private readonly IInternetMessageFormatLogicalLineFolder _internetMessageFormatLogicalLineFolder;
    /// <summary>
    /// The unfinished logical line; it is folded only as a whole, so pieces from several Write
    /// calls fold together.
    /// </summary>
    private string _content = string.Empty;

    public InternetMessageFormatWriter(
        IStringBuilder stringBuilder,
        IInternetMessageFormatLexicalTokenProvider internetMessageFormatLexicalTokenProvider,
        IInternetMessageFormatLogicalLineFolder internetMessageFormatLogicalLineFolder)
    {
        _stringBuilder = stringBuilder;
        _internetMessageFormatLexicalTokenProvider = internetMessageFormatLexicalTokenProvider;
        _internetMessageFormatLogicalLineFolder = internetMessageFormatLogicalLineFolder;
    }

    public void WriteLogicalLine(string content)
    {
        Write(content);
        Flush();
    }

    public void Flush()
    {
        // With the folder shown here, an empty buffer folds to an empty string, so Flush then
        // appends a bare CRLF that forms an empty line.
        _stringBuilder.Append(_internetMessageFormatLogicalLineFolder.FoldLogicalLines(_content));
        _stringBuilder.Append(_internetMessageFormatLexicalTokenProvider.Crlf);
        _content = string.Empty;
    }

    public void Write(string content) => _content += content;

    public string GetText() => _stringBuilder.ToString();
}

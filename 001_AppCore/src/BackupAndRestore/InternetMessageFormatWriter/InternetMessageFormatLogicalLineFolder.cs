/*
 * Folds a long logical line by cutting it into 78-character pieces and joining them with CRLF plus
 * a space, so every continuation line starts with whitespace. Cuts fall at fixed character counts,
 * not at word boundaries, and the fold sequence is not counted in the 78.
 */
namespace App.Core.BackupAndRestore.InternetMessageFormatWriter;

public class InternetMessageFormatLogicalLineFolder : IInternetMessageFormatLogicalLineFolder
{
    public const int MaxPhysicalLineLength = 78;

    private readonly IInternetMessageFormatLexicalTokenProvider _internetMessageFormatLexicalTokenProvider;

    public InternetMessageFormatLogicalLineFolder(IInternetMessageFormatLexicalTokenProvider internetMessageFormatLexicalTokenProvider)
    {
        _internetMessageFormatLexicalTokenProvider = internetMessageFormatLexicalTokenProvider;
    }

    public string FoldLogicalLines(string content)
    {
        var physicalLines = GetPhysicalLines(content);
        var logicalFoldedLine = string.Join(_internetMessageFormatLexicalTokenProvider.LineFold, physicalLines);

        return logicalFoldedLine;
    }

    /// <summary>
    /// Example: 170 characters give pieces of 78, 78 and 14. Exactly 78 characters give one piece.
    /// Null or empty gives one empty string, so FoldLogicalLines returns an empty string and never
    /// throws.
    /// </summary>
    public static IEnumerable<string> GetPhysicalLines(string content)
    {
        if (string.IsNullOrEmpty(content))
        {
            yield return string.Empty;

            yield break;
        }

        if (content.Length <= MaxPhysicalLineLength)
        {
            yield return content;

            yield break;
        }

        for (int offset = 0; offset < content.Length; offset += MaxPhysicalLineLength)
        {
            // Math.Min shortens the last piece to the characters left, so Substring stays in
            // range.
            int charactersToTrimCount = Math.Min(MaxPhysicalLineLength, content.Length - offset);
            yield return content.Substring(offset, charactersToTrimCount);
        }
    }
}

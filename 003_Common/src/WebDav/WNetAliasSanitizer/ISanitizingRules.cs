namespace Common.WebDav.WNetAliasSanitizer
{
    /// <summary>
    /// Separate rules for cleaning an alias: replace invalid characters, force a leading letter,
    /// drop a trailing minus, detect one-character names, and cap the length against the original
    /// name.
    /// </summary>
    public interface ISanitizingRules
    {
        string ReplaceInvalidChars(string name);
        string EnsureFirstIsAnAlphaChar(string name);
        string EnsureDoesNotEndWithMinus(string name);
        bool IsSingleCharacterName(string name);
        string EnsureMaxLength(string originalAliasName, string currentSanitizedName);
    }
}

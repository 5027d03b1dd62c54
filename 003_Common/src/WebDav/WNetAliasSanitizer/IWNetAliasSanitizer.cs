namespace Common.WebDav.WNetAliasSanitizer
{
    /// <summary>
    /// Turns an arbitrary alias into a sanitized one.
    /// </summary>
    public interface IWNetAliasSanitizer
    {
        string SanitizeAlias(string alias);
    }
}

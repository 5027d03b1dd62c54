namespace Common.WebDav.WNetAliasSanitizer
{
    /// <summary>
    /// Computes a hash string from an alias.
    /// </summary>
    public interface IWNetAliasHash
    {
        string ComputeHash(string alias);
    }
}

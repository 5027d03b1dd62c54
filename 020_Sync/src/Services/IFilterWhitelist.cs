namespace Sync.Services;

// ReSharper disable once InconsistentNaming
public interface IFilterWhitelist
{
    /// <summary>
    /// Returns true when the entry is on the whitelist.
    /// </summary>
    bool Contains(string entry);
}

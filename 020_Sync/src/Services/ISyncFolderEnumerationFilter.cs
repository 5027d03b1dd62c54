namespace Sync.Services
{
    /// <summary>
    /// The filter that decides which entries of a sync folder an enumeration skips.
    /// </summary>
    public interface ISyncFolderEnumerationFilter
    {
    }
}

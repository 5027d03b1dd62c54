namespace Sync.Services;

// ReSharper disable once InconsistentNaming
public interface IIgnoredFoldersProvider
{
    /// <summary>
    /// Returns the folders that sync ignores.
    /// </summary>
    public string[] GetFolders();
}

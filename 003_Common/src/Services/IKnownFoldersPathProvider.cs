namespace Common.Services
{
    /// <summary>
    /// Returns the path of the user's Downloads folder.
    /// </summary>
    public interface IKnownFoldersPathProvider
    {
        string UserDownloadsFolder();
    }
}

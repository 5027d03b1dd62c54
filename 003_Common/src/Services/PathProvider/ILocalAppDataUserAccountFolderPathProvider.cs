namespace Common.Services.PathProvider
{
    /// <summary>
    /// Same shape for the user account folder under local app data.
    /// </summary>
    public interface ILocalAppDataUserAccountFolderPathProvider
    {
        string FolderName { get; }
        string FolderPath { get; }
        string FullPathOf(string subPath);
    }
}

namespace Common.Services.PathProvider
{
    /// <summary>
    /// Name and path of the repositories folder, and full paths of entries beneath it.
    /// </summary>
    public interface ILocalAppDataRepositoriesFolderPathProvider
    {
        string FolderName { get; }
        string FolderPath { get; }
        string FullPathOf(string subPath);
    }
}

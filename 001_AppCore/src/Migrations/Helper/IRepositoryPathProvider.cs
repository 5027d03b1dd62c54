/*
 * Each path comes from a local app data folder name. Sync databases may yield several paths, while
 * the WebDav and settings paths are one each.
 */
namespace App.Core.Migrations.Helper
{
    public interface IRepositoryPathProvider
    {
        IEnumerable<string> GetSyncDbPaths(string localAppDataFolderName);
        string GetWebDavDbPath(string localAppDataFolderName);
        string GetSettingsPath(string localAppDataFolderName);
    }
}

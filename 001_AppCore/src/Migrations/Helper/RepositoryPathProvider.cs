using System.IO;
using Common;
using Common.Services.SettingsRepository;

namespace App.Core.Migrations.Helper
{
    /// <summary>
    /// Finds the databases and the settings file in the Data folder below LocalApplicationData\name.
    /// Each account keeps its sync.db in a subfolder of its own; the "migration" subfolder is skipped.
    /// </summary>
    public class RepositoryPathProvider : IRepositoryPathProvider
    {
        public IEnumerable<string> GetSyncDbPaths(string localAppDataFolderName)
        {
            return Directory.GetDirectories(GetDataFolderPath(localAppDataFolderName))
                .Where(folder => Path.GetFileName(folder) != "migration")
                .Select(folder => Path.Combine(folder, Constants.SyncDbName))
                .Where(File.Exists)
                .ToList();
        }

        public string GetWebDavDbPath(string localAppDataFolderName) => Path.Combine(GetDataFolderPath(localAppDataFolderName), "webDavConfig.db");

        public string GetSettingsPath(string localAppDataFolderName) => Path.Combine(GetDataFolderPath(localAppDataFolderName), SettingsRepository.SettingsFileName);

        private static string GetDataFolderPath(string localAppDataFolderName) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), localAppDataFolderName, Constants.DataFolderName);
    }
}

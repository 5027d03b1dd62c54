namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The order matters: the remote paths of backup.json come from the backup folder the API names,
    /// and the settings say what the device backs up.
    /// </summary>
    public class FeatureInitializer : IFeatureInitializer
    {
        private readonly IBackupRemotePathProvider _backupRemotePathProvider;
        private readonly IBackupSettingsJson _backupSettingsJson;
        private readonly IRemoteBackupJson _remoteBackupJson;

        public FeatureInitializer(IBackupRemotePathProvider backupRemotePathProvider, IBackupSettingsJson backupSettingsJson, IRemoteBackupJson remoteBackupJson)
        {
            _backupRemotePathProvider = backupRemotePathProvider;
            _backupSettingsJson = backupSettingsJson;
            _remoteBackupJson = remoteBackupJson;
        }

        public async Task Initialize()
        {
            await _backupRemotePathProvider.LoadGlobalBackupDirectoryPath();
            await _backupSettingsJson.Load();
            await _remoteBackupJson.Load();
        }
    }
}

/*
 * Turns a restore request into a RestoreSetupConfig. Both overloads map the request's Backup, then
 * let the setup initializer build the config for the restore path. The Windows overload then
 * selects files from the request's tree nodes and enables file restore. The mobile overload
 * instead sets each category flag from what the backup allows combined with what the user asked
 * for.
 */
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.RestoreSetup;
using Common.Infrastructure;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    [NoIocRegistrationRequired]
    public class RestoreSetupConfigFactory : IRestoreSetupConfigFactory
    {
        private readonly IBackupDataMapper _backupDataMapper;
        private readonly IRestoreSetupInitializer _restoreSetupInitializer;
        /// <summary>
        /// This field is set only by the three-argument constructor. The Windows overload of Create
        /// relies on it.
        /// </summary>
        private readonly IRestoreItemListCreator? _restoreItemListCreator;

        public RestoreSetupConfigFactory(
            IBackupDataMapper backupDataMapper,
            IRestoreSetupInitializer restoreSetupInitializer
        )
        {
            _backupDataMapper = backupDataMapper;
            _restoreSetupInitializer = restoreSetupInitializer;
        }

        public RestoreSetupConfigFactory(
            IBackupDataMapper backupDataMapper,
            IRestoreSetupInitializer restoreSetupInitializer,
            IRestoreItemListCreator restoreItemListCreator
        )
        {
            _backupDataMapper = backupDataMapper;
            _restoreSetupInitializer = restoreSetupInitializer;
            _restoreItemListCreator = restoreItemListCreator;
        }

        public async Task<RestoreSetupConfig?> Create(RestoreWindowsBackupRequest request)
        {
            BackupAndRestore.Backup backup = _backupDataMapper.Map(request.Backup);

            RestoreSetupConfig? setup = await _restoreSetupInitializer.InitializeRestoreSetupConfig(backup, request.RestorePath);
            // Selection is computed from the full item list, the tree nodes the UI sent, and the
            // config's backup. DoFilesRestore is then forced to true whatever was selected.
            setup.SelectedFiles = _restoreItemListCreator.GetItemsToRestore(setup.Files.Items, request.Nodes, setup.Backup);
            setup.DoFilesRestore = true;

            return setup;
        }

        public async Task<RestoreSetupConfig?> Create(RestoreMobileBackupRequest request)
        {
            BackupAndRestore.Backup backup = _backupDataMapper.Map(request.Backup);

            RestoreSetupConfig? setup =
                await _restoreSetupInitializer.InitializeRestoreSetupConfig(backup, request.RestorePath);

            // A category is restored only if both sides agree. For example, CanRestoreAudios false
            // with DoAudiosRestore true gives false, and both true gives true.
            setup.DoAudiosRestore = setup.CanRestoreAudios && request.DoAudiosRestore;
            setup.DoCalendarsRestore = setup.CanRestoreCalendars && request.DoCalendarsRestore;
            setup.DoContactsRestore = setup.CanRestoreContacts && request.DoContactsRestore;
            setup.DoImageRestore = setup.CanRestoreImages && request.DoImageRestore;
            setup.DoVideosRestore = setup.CanRestoreVideos && request.DoVideosRestore;

            return setup;
        }
    }
}

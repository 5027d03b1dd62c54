/*
 * Builds a new restore setup config for a backup. It loads, one category after another, the
 * restorable items of each kind the backup holds metadata for. Each load is awaited before the
 * next starts, and all of them share one cancellation token. A category with no metadata keeps the
 * config's default empty collection, and no loader call is made for it.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore.RestoreSetup;

    public class RestoreSetupInitializer : IRestoreSetupInitializer
    {
        private readonly IRestoreSetupLoader _restoreSetupLoader;

        public RestoreSetupInitializer(IRestoreSetupLoader restoreSetupLoader)
        {
            _restoreSetupLoader = restoreSetupLoader;
        }

        /// <summary>
        /// With RestoreSetupLoader as the loader, a failed or cancelled download leaves that
        /// category empty instead of throwing. The method therefore still returns a config, and
        /// later categories still receive the cancelled token.
        /// </summary>
        public async Task<RestoreSetupConfig> InitializeRestoreSetupConfig(Backup backup, string? selectedRestorePath, CancellationToken ct)
        {
            var restoreSetup = new RestoreSetupConfig
            {
                Backup = backup,
                RestorePath = selectedRestorePath
            };
            // Do* flags are not touched here, so every category starts unselected until a caller
            // sets them.
            await InitializeFiles(backup, restoreSetup, ct);

            await InitializeImages(backup, restoreSetup, ct);

            await InitializeVideos(backup, restoreSetup, ct);

            await InitializeAudios(backup, restoreSetup, ct);

            await InitializeCalendars(backup, restoreSetup, ct);

            await InitializeContacts(backup, restoreSetup, ct);

            return restoreSetup;
        }

        private async Task InitializeFiles(Backup backup, RestoreSetupConfig restoreSetupConfig, CancellationToken ct)
        {
            // Example: a backup with zero FilesMetaData entries keeps the empty Files from the
            // object initializer; with three entries, the loaded Files replace it.
            if (backup.FilesMetaData.Count > 0)
            {
                restoreSetupConfig.Files = await _restoreSetupLoader.GetFiles(backup, ct);
            }
        }

        private async Task InitializeImages(Backup backup, RestoreSetupConfig restoreSetupConfig, CancellationToken ct)
        {
            if (backup.ImagesMetaData.Count > 0)
            {
                restoreSetupConfig.Images = await _restoreSetupLoader.GetImages(backup, ct);
            }
        }


        private async Task InitializeVideos(Backup backup, RestoreSetupConfig restoreSetupConfig, CancellationToken ct)
        {
            if (backup.VideosMetaData.Count > 0)
            {
                restoreSetupConfig.Videos = await _restoreSetupLoader.GetVideos(backup, ct);
            }
        }

        private async Task InitializeAudios(Backup backup, RestoreSetupConfig restoreSetupConfig, CancellationToken ct)
        {
            if (backup.AudiosMetaData.Count > 0)
            {
                restoreSetupConfig.Audios = await _restoreSetupLoader.GetAudios(backup, ct);
            }
        }

        private async Task InitializeCalendars(Backup backup, RestoreSetupConfig restoreSetupConfig, CancellationToken ct)
        {
            if (backup.CalendarsMetaData.Count > 0)
            {
                restoreSetupConfig.Calendars = await _restoreSetupLoader.GetCalendars(backup, ct);
            }
        }
        
        private async Task InitializeContacts(Backup backup, RestoreSetupConfig restoreSetupConfig, CancellationToken ct)
        {
            if (backup.ContactsMetaData.Count > 0)
            {
                restoreSetupConfig.Contacts = await _restoreSetupLoader.GetContacts(backup, ct);
            }
        }
    }

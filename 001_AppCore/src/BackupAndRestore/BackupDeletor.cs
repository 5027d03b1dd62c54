/*
 * Deletes one whole backup directory on the server, then reloads the remote backup listing. The
 * directory is the global backup directory path followed by the backup id. A 404 counts as already
 * deleted. Storage, other web and timeout failures are wrapped in BackupDeletionException; other
 * exception types pass through.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Core.API;
using Core.Services;

namespace App.Core.BackupAndRestore
{
    public class BackupDeletor : IBackupDeletor
    {
        private readonly IBackupRemotePathProvider _backupRemotePathProvider;
        private readonly global::Core.BackupAndRestore.IBackupApiService _backupApiService;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
        private readonly IRemoteBackupJson _remoteBackupJson;

        public BackupDeletor(
            IBackupRemotePathProvider backupRemotePathProvider,
            global::Core.BackupAndRestore.IBackupApiService backupApiService,
            IWebExceptionAnalyzer webExceptionAnalyzer,
            IRemoteBackupJson remoteBackupJson
        )
        {
            _backupRemotePathProvider = backupRemotePathProvider;
            _backupApiService = backupApiService;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _remoteBackupJson = remoteBackupJson;
        }

        public async Task DeleteBackup(Backup backup)
        {
            // Plain concatenation with no separator inserted; for example, "backups/" and id "42"
            // give "backups/42".
            string backupPath = _backupRemotePathProvider.GetGlobalBackupDirectoryPath() + backup.Id;
            try
            {
                await _backupApiService
                    .ExecuteWithAccessTokenAsync(new DeleteDirectoryByPath(backupPath, true, 0L));

                // The listing is unloaded and loaded again only after a successful delete; on a
                // 404 it is not refreshed.
                _remoteBackupJson.Unload();
                await _remoteBackupJson.Load();
            }
            catch(InsufficientStorageException e)
            {
                // The original exception is kept as InnerException for callers that need the
                // cause.
                throw new BackupDeletionException(e, "Deletion failed. See InnerException for more Information.");
            }
            catch(WebException e) when (_webExceptionAnalyzer.IsNotFound404(e))
            {
                // resource is already deleted
            }
            catch (WebException e)
            {
                // Reached only for web errors other than 404, because the filtered catch above is
                // tried first.
                throw new BackupDeletionException(e, "Deletion failed. See InnerException for more Information.");
            }
            catch(TimeoutException e)
            {
                // Timeouts get the same wrapper as web errors.
                throw new BackupDeletionException(e, "Deletion failed. See InnerException for more Information.");
            }
        }
    }
}

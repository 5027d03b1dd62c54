/*
 * Writes the backup and files metadata JSON from the JSON downloader into the error report's
 * temporary folder. Export does nothing while backup-and-restore is disabled, still initializing,
 * or failed to initialize. Otherwise it creates the folder if needed and writes backup.json, then
 * files.json.
 */
using Common.Adapter;
using Common.Exceptions;
using App.Core.BackupAndRestore.StateMachine;
using App.Core.BackupAndRestore.Downloading;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.ErrorReport
{
    public class ErrorReportBackupMetaData : IErrorReportBackupMetaData
    {
        private readonly IBackupAndRestoreStateContext _backupAndRestoreStateContext;
        private readonly IDirectory _directory;
        private readonly IJsonDownloader _jsonDownloader;
        private readonly IFile _file;

        public ErrorReportBackupMetaData(IBackupAndRestoreStateContext backupAndRestoreStateContext,
            IDirectory directory, IJsonDownloader jsonDownloader, IFile file)
        {
            _backupAndRestoreStateContext = backupAndRestoreStateContext;
            _directory = directory;
            _jsonDownloader = jsonDownloader;
            _file = file;
        }

        public async Task Export(string tempPath)
        {
            var state = _backupAndRestoreStateContext.State;
            if (state == BackupAndRestoreStates.Disabled ||
                state == BackupAndRestoreStates.FeatureInitializing ||
                state == BackupAndRestoreStates.InitializationErrorUnknown ||
                state == BackupAndRestoreStates.InitializationErrorOffline)
            {
                return;
            }
            
            if (!_directory.Exists(tempPath))
            {
                _directory.CreateDirectory(tempPath);
            }

            // currentFilePath tracks the file being written, so a failure is recorded next to it.
            // If the files.json download throws, the error goes to files.json.error.txt, and
            // backup.json is already on disk.
            var currentFilePath = Path.Combine(tempPath, "backup.json");
            try
            {
                // If backup.json is not found remotely, the export ends silently, and files.json
                // is never attempted.
                _file.WriteAllText(currentFilePath, await _jsonDownloader.DownloadBackupJson(CancellationToken.None));
                currentFilePath = Path.Combine(tempPath, "files.json");
                _file.WriteAllText(currentFilePath, await _jsonDownloader.DownloadFilesJson(CancellationToken.None));
            }
            catch (RemoteFileNotFoundException)
            {
            }
            catch (Exception e)
            {
                _file.WriteAllText(currentFilePath + ".error.txt", e.ToString());
            }
        }
    }
}

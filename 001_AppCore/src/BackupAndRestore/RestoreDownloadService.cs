using Common.Adapter;
using Common.Logging;
using Core.BackupAndRestore;
using Core.Services;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The base download service over the backup API, bound to the restore's download progress.
    /// </summary>
    public class RestoreDownloadService : BaseDownloadService, IRestoreDownloadService
    {
        public RestoreDownloadService(ILogger logger, IBackupApiService backupApiService,
            IDownloadRequestSizeService downloadRequestSizeService, ITask task,
            IRestoreDownloadProgress restoreDownloadProgress, IFileStreamFactory fileStreamFactory,
            IWebExceptionAnalyzer webExceptionAnalyzer)
            : base(logger, backupApiService, downloadRequestSizeService, task, restoreDownloadProgress,
                fileStreamFactory, webExceptionAnalyzer)
        {
        }
    }
}

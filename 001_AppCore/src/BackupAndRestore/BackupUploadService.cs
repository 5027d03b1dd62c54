using Common.Adapter;
using Common.Logging;
using Core.BackupAndRestore;
using Core.Services;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The base upload service over the backup API, bound to the backup's upload progress.
    /// </summary>
    public class BackupUploadService : BaseUploadService, IBackupUploadService
    {
        public BackupUploadService(ILogger logger, IUploadRequestSizeService uploadRequestSizeService, ITask task,
            IBackupApiService backupApiService, IBackupUploadProgress backupUploadProgress)
            : base(logger, uploadRequestSizeService, task, backupApiService, backupUploadProgress)
        {
        }
    }
}

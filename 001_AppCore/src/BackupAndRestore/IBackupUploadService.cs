using Core.Services;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Uploads ranges of backed-up files, reporting into the backup's upload progress.
    /// </summary>
    public interface IBackupUploadService : IUploadService
    {
    }
}

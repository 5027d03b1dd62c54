using Core.Services;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Downloads the content of backed-up files, reporting into the restore's progress.
    /// </summary>
    public interface IRestoreDownloadService : IDownloadService
    {
    }
}

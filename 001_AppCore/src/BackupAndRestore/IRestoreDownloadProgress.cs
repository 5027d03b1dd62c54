using Core.Services;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The bytes each downloaded chunk of a restore adds.
    /// </summary>
    public interface IRestoreDownloadProgress : IDownloadProgress
    {
    }
}

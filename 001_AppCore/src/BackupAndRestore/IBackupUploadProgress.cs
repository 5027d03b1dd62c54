using Core.Services;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The bytes each uploaded chunk of a backup adds.
    /// </summary>
    public interface IBackupUploadProgress : IUploadProgress
    {
    }
}

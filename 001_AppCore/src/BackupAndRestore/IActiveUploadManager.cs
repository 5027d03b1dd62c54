/*
 * Declares how one upload in progress is handled: it can be set, removed, prepared against a
 * backup list and continued, and the bytes already uploaded can be read.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IActiveUploadManager
    {
        void SetActiveUpload(BackupItem backupItem);
        void RemoveActiveUpload();
        Task PrepareActiveUpload(List<BackupItem> backupList);
        Task ContinueActiveUpload(CancellationToken ct, BackupItem backupItem);
        long GetAlreadyUploadedBytes();
    }
}

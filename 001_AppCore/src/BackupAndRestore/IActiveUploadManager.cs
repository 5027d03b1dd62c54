using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.Upload;
using Core;
using Core.API;
using Core.Services;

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

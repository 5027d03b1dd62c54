using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.Upload;
using Common.Enumerations.Helper;

namespace App.Core.BackupAndRestore
{
    public interface IBackupExecutor
    {
        Task Execute(List<BackupItem> backupItems, CancellationToken ct);
    }
}

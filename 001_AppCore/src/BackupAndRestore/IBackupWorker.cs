using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.ErrorHandling;
using Common.Adapter;
using Common.Logging;

namespace App.Core.BackupAndRestore;

public interface IBackupWorker
{
    Task Execute(CancellationToken ct);
}

/*
 * Runs a restore as one cancellable asynchronous operation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRestoreExecutor
    {
        Task Execute(CancellationToken ct);
    }
}

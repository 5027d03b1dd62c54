/*
 * Runs a cancellable restore and offers a separate synchronous Cleanup step.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRestoreWorker
    {
        Task Execute(CancellationToken ct);

        void Cleanup();
    }
}

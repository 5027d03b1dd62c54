/*
 * Marks local paths for remote deletion synchronously, with a separate asynchronous Commit step.
 */
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRemoteDeletor
    {
        Task Commit();

        void MarkForDeletion(string localPath);
    }
}

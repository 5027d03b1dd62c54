using Core.Models;
using Crypt.Service.Models.PostCryptOperationsOn;

namespace App.Core.Crypt
{
    /// <summary>
    /// Creates a worker for the given containers.
    /// </summary>
    public interface IDeleteCryptEntriesWorkerFactory
    {
        IDeleteCryptEntriesWorker CreateDeleteCryptEntriesWorker(IList<ContainerDeletionInfo> containers);
    }
}

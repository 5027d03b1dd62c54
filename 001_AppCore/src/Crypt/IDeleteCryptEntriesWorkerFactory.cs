/*
 * Creates a delete worker for a given list of containers.
 */
using Core.Models;

namespace App.Core.Crypt
{
    public interface IDeleteCryptEntriesWorkerFactory
    {
        IDeleteCryptEntriesWorker CreateDeleteCryptEntriesWorker(IList<ContainerDeletionInfo> containers);
    }
}

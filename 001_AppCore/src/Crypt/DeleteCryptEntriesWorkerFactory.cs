/*
 * Creates deletion workers that all share the one injected deleter, each with its own container
 * list; as Work sets that shared deleter's Progress, the last worker to start decides where
 * progress goes.
 */
using System.Collections.Generic;
using Core.Models;

namespace App.Core.Crypt;

public class DeleteCryptEntriesWorkerFactory : IDeleteCryptEntriesWorkerFactory
{
    private readonly ILocalContainerDeleter _localContainerDeleter;

    public DeleteCryptEntriesWorkerFactory(ILocalContainerDeleter localContainerDeleter)
    {
        _localContainerDeleter = localContainerDeleter;
    }

    public IDeleteCryptEntriesWorker CreateDeleteCryptEntriesWorker(IList<ContainerDeletionInfo> containers)
    {
        return new DeleteCryptEntriesWorker(_localContainerDeleter, containers);
    }
}

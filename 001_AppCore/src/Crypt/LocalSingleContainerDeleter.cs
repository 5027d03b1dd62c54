/*
 * Deletes one container from disk by removing its folder and everything in it. Containers not
 * marked as folders, or whose path no longer exists, are skipped silently. Errors from the
 * deletion itself reach the caller.
 */
using App.Core.IPC;
using Common.Adapter;
using Core.Models;

namespace App.Core.Crypt;

public class LocalSingleContainerDeleter : ILocalSingleContainerDeleter
{
    private readonly IDirectory _directory;
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;

    public LocalSingleContainerDeleter(IDirectory directory, IAppToSyncCommunicator appToSyncCommunicator)
    {
        _directory = directory;
        _appToSyncCommunicator = appToSyncCommunicator;
    }

    public void Delete(ContainerDeletionInfo container)
    {
        var localPath = container.Path;
        
        if (!CanDeleteContainer(container, localPath))
        {
            return;
        }
        
        _directory.Delete(localPath, true);
    }

    private bool CanDeleteContainer(ContainerDeletionInfo container, string localPath)
    {
        return container.IsFolder && _directory.Exists(localPath);
    }
}

using System.IO;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Core.Services;
using Sync.Persistence;
using Sync.Synchronization;

namespace Sync.Services;

/// <summary>
/// Brings a file's subscription in line with its folder's. A file that becomes unchecked leaves the
/// sync folder: one changed since its last sync is moved to the safety copy when there is one, any
/// other is deleted, and it loses its luid.
/// A file that becomes checked is only marked; the next pass downloads it.
/// </summary>
public class FileSubscriptionChangeService : IFileSubscriptionChangeService
{
    private readonly ILogger _logger;
    private readonly IMembersToSyncHandler _membersToSyncHandler;
    private readonly ISafeIoService _safeIoService;
    private readonly ISubscriptionService _subscriptionService;
    private readonly ISyncDataStore _syncDataStore;

    public FileSubscriptionChangeService(ILogger logger, ISyncDataStore syncDataStore, ISafeIoService safeIoService,
        ISubscriptionService subscriptionService, IMembersToSyncHandler membersToSyncHandler)
    {
        _logger = logger;
        _syncDataStore = syncDataStore;
        _safeIoService = safeIoService;
        _subscriptionService = subscriptionService;
        _membersToSyncHandler = membersToSyncHandler;
    }

    public void HandleSubscriptionTypeChangeOfFile(IReadonlyLocalMember changedFile, IReadonlyLocalMember parent, string filePath, string safetyFolderPath)
    {
        var newSubType = _subscriptionService.GetSubscriptionTypeByParent(changedFile.Pid, false, parent.SubscriptionType);
        if (newSubType == changedFile.SubscriptionType) return;

        _logger.Info($"Subscription of file {changedFile.Name} (Id: {changedFile.Id}) changes from {changedFile.SubscriptionType} to {newSubType}");
        var file = _syncDataStore.FindLocalById(changedFile.Id);

        if (newSubType == SubscriptionType.Unchecked && _safeIoService.FileExists(filePath))
        {
            if (safetyFolderPath != null && ChangedSinceSync(file) && _safeIoService.EnsureDirectory(Path.GetDirectoryName(safetyFolderPath)))
            {
                _safeIoService.MoveFile(filePath, safetyFolderPath);
            }
            else
            {
                _safeIoService.DeleteFile(filePath);
            }

            if (file.Luid != null) _membersToSyncHandler.RemoveByLuid(file.Luid);
            file.Luid = null;
        }

        file.SubscriptionType = newSubType;
        _syncDataStore.Update(file);
    }

    private bool ChangedSinceSync(IReadonlyLocalMember file) =>
        _syncDataStore.FindCloudByPid(file.Pid) is not { } cloudMember || cloudMember.Chash != file.Chash;
}

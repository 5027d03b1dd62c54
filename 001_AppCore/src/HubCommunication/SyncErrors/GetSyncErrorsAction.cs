/*
 * Sends the UI the list of current sync errors, each reduced to an error id, a display name, its
 * parent path and an optional description argument. Execute stores the channel and sends a list
 * straight away. The constructor also subscribes to sync state changes, so a fresh list is pushed
 * over the most recently stored channel whenever the previous state was Running. Errors are
 * fetched from the sync process connection; while that connection is closed, an empty list is sent
 * instead.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.IPC;
using App.Core.Services;
using Common.Enumerations;
using Common.Logging;
using Core.Sync;
using Core.Utils.EventManagement;
using Hub.Common;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.SyncErrors;

public class GetSyncErrorsAction : IHubAction
{
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly ISyncErrorNotificationService _syncErrorNotificationService;
    private readonly ILogger _logger;
    /// <summary>
    /// Shared between Execute and the event handler, so the last channel passed to Execute receives
    /// any later pushed updates.
    /// </summary>
    private HubActionChannel _channel;

    public GetSyncErrorsAction (IAppToSyncCommunicator appToSyncCommunicator, ISyncErrorNotificationService syncErrorNotificationService, 
                                ILogger logger, IEventManager eventManager)
    {
        _appToSyncCommunicator = appToSyncCommunicator;
        _syncErrorNotificationService = syncErrorNotificationService;
        _logger = logger;
        eventManager.SyncStateChanged += OnSyncStateChanged;
    }

    public async Task Execute (HubActionChannel channel)
    {
        _channel = channel;
        await SendSyncErrorsUpdate();
    }

    private async Task SendSyncErrorsUpdate()
    {
        if (!_appToSyncCommunicator.IsConnectionEstablished)
        {
            _logger.Warn("Action GetSyncErrorsAction called with Closed A2SCommunicator. This happens when user is opening tray menu too fast.");
            await SendEmptyResponse(_channel);
            return;
        }
        
        var message = new GetSyncErrorsResponse();
        List<SyncErrorItem> errorItems = _appToSyncCommunicator.GetErrorsToNotify();
        // Items whose name or parent path cannot be resolved are dropped rather than sent with
        // blanks; this covers a null result, a lookup exception or empty strings.
        message.Errors = errorItems
                        .Select(syncErrorItem => (syncErrorItem, GetNameAndPath(syncErrorItem)))
                        .Where(t => !FileSystemInfoIsNullOrEmpty(t.Item2))
                        .Select(t => new GetSyncErrorsResponse.SyncError
                         {
                             ErrorId = t.Item1.Error.ToString(),
                             DescriptionArg = RetrieveErrorDescriptionArgs(t.Item1),
                             FilePath = t.Item2.ParentPath,
                             FileName = SelectName(t.Item1, t.Item2)
                         })
                        .ToList();
        await _channel.Send(App2Ui.SyncErrorsUpdate, message);
    }
    
    private static async Task SendEmptyResponse (HubActionChannel channel)
    {
        await channel.Send(App2Ui.SyncErrorsUpdate,
                           new GetSyncErrorsResponse
                           {
                               Errors = []
                           });
    }

    private string? RetrieveErrorDescriptionArgs (SyncErrorItem syncErrorItem)
    {
        // Only NameTooLong errors carry an argument, which is the item's previous name looked up
        // by its local path; all other errors get null.
        return syncErrorItem.Error == OperationExecutionError.NameTooLong ? _appToSyncCommunicator.RetrieveOldName(syncErrorItem.LocalPath!) : null;
    }

    private FilesystemEntryInfo? GetNameAndPath (SyncErrorItem? syncErrorItem)
    {
        if (syncErrorItem == null)
        {
            _logger.Info("SyncErrorItem is null");
            return null;
        }

        try
        {
            // The service decides per error type whether the entry is looked up by its server-side
            // API path or by its local path.
            return _syncErrorNotificationService.ShouldUseApiPath(syncErrorItem.Error)
                ? _syncErrorNotificationService.GetNameAndParentPathForApiPath(syncErrorItem.ApiPath!)
                : _syncErrorNotificationService.GetNameAndParentPathForLocalPath(syncErrorItem.LocalPath!);
        }
        catch (Exception e)
        {
            // Exceptions are logged and turned into null, so a failing lookup removes only that
            // one error from the list.
            var path = syncErrorItem.LocalPath ?? syncErrorItem.ApiPath ?? string.Empty;
            _logger.Info("Failed to GetNameAndPath for path: {0}", path, e);
            return null;
        }
    }

    private string SelectName (SyncErrorItem syncErrorItem, FilesystemEntryInfo fileSystemInfo)
    {
        // When the service says so, the name stored on the error item wins, falling back to the
        // resolved name if it is null.
        if (!_syncErrorNotificationService.ShouldUseErrorItemName(syncErrorItem.Error))
        {
            return fileSystemInfo.Name;
        }

        return syncErrorItem.Name ?? fileSystemInfo.Name;
    }

    private void OnSyncStateChanged(SyncStateInformation oldState, SyncStateInformation nextState)
    {
        // Fires whenever the previous state was Running, whatever the next state is. The update
        // runs on the thread pool, so the code that raised the event does not wait for it.
        bool isWorkingStateChanged = oldState.SyncState == SyncState.Running;
        if (isWorkingStateChanged)
        {
            Task.Run(SendSyncErrorsUpdate);
        }
    }

    private static bool FileSystemInfoIsNullOrEmpty (FilesystemEntryInfo? fileSystemInfo)
    {
        return fileSystemInfo == null ||
               string.IsNullOrEmpty(fileSystemInfo.Name) ||
               string.IsNullOrEmpty(fileSystemInfo.ParentPath);
    }
}

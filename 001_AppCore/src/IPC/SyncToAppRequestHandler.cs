/*
 * Receives requests from the sync process through a CoreWCF contract and forwards each to an
 * app-side service. These include the event manager, OAuth renewal, UI notifications, the UI
 * communicator, selective sync status and the multifolder context. Most methods are single
 * pass-throughs. Two of them block on asynchronous work because the contract methods are
 * synchronous: UpdateAllUsersSpaceInformation waits on .Result and RenewAccessToken on .Wait().
 * StartAppToSyncClient starts the reverse client on the port that the sync process sends.
 */
using System.Collections.Generic;
using App.Core.HubCommunication;
using App.Core.Notifications;
using App.Core.SelectiveSync;
using App.Core.Services;
using Common.Logging;
using Core.IPC;
using Core.MultifolderInterfaces;
using Core.Sync;
using Core.Utils.EventManagement;
using CoreWCF;
using Hub.Common.MessageData.MessageBox;
using Windows.Common.Adapter;

namespace App.Core.IPC;

/// <summary>
/// Marks this class as a CoreWCF service implementation with default behavior settings.
/// </summary>
[ServiceBehavior]
public class SyncToAppRequestHandler : global::Core.IPC.ISyncToAppCommunicationContract
{
    private readonly IUserSpaceService _userSpaceService;
    private readonly IEventManager _eventManager;
    private readonly IOAuthService _oAuthService;
    private readonly IUiNotificationService _uiNotificationService;
    private readonly ILogger _logger;
    private readonly IApplication _application;
    private readonly IAppToUiCommunicator _appToUiCommunicator;
    private readonly ISelectiveSyncStatusHelper _selectiveSyncStatusHelper;
    private readonly IAppToSyncCommunicationClient _appToSyncCommunicationClient;
    private readonly IMultifolderFeatureContext _multifolderFeatureContext;

    public SyncToAppRequestHandler(IUserSpaceService userSpaceService, IEventManager eventManager,
        IOAuthService oAuthService, IUiNotificationService uiNotificationService, ILogger logger, IApplication application,
        IAppToUiCommunicator appToUiCommunicator, ISelectiveSyncStatusHelper selectiveSyncStatusHelper,
        IAppToSyncCommunicationClient appToSyncCommunicationClient, IMultifolderFeatureContext multifolderFeatureContext)
    {
        _userSpaceService = userSpaceService;
        _eventManager = eventManager;
        _oAuthService = oAuthService;
        _uiNotificationService = uiNotificationService;
        _logger = logger;
        _application = application;
        _appToUiCommunicator = appToUiCommunicator;
        _selectiveSyncStatusHelper = selectiveSyncStatusHelper;
        _appToSyncCommunicationClient = appToSyncCommunicationClient;
        _multifolderFeatureContext = multifolderFeatureContext;
    }

    public void StartAppToSyncClient(int port)
    {
        // The sync process chooses the port, and the app's client connects to it.
        _appToSyncCommunicationClient.Start(port);
    }

    public bool UpdateAllUsersSpaceInformation()
    {
        // .Result blocks the request until the update finishes. A failure surfaces as an
        // AggregateException to the caller.
        return _userSpaceService.UpdateAllUsersSpaceInformation().Result;
    }

    public void PushSyncStateInformationToApp(SyncStateInformation oldState, SyncStateInformation nextState)
    {
        _eventManager.RaiseSyncStateChanged(oldState, nextState);
    }


    public void OnRaiseLogout(string message)
    {
        _eventManager.RaiseLogout(message);
    }

    public void OnRaiseSslUntrustedError()
    {
        // This calls the static EventManager rather than the injected _eventManager instance.
        EventManager.RaiseSslUntrustedError();
    }

    public void OnRaiseNoInternetConnectionEvent()
    {
        _eventManager.RaiseNoInternetConnectionEvent();
    }

    public void OnRaiseApiNotAvailableEvent()
    {
        _eventManager.RaiseApiNotAvailableEvent();
    }

    public void OnRaiseShowFailedToAddMountingPoint()
    {
        // Also raised through the static EventManager.
        EventManager.RaiseShowFailedToAddMountingPoint();
    }

    public void RenewAccessToken(DateTime previousAccessTokenExpirationTime)
    {
        try
        {
            // Wait blocks until renewal finishes and wraps any failure in an AggregateException.
            // That is why the inner exception's message is the one logged.
            _oAuthService.RenewAccessToken(previousAccessTokenExpirationTime).Wait();
        }
        catch (Exception e)
        {
            // Every exception is swallowed and logged at Info, so the sync process sees a normal
            // return even when renewal failed.
            _logger.Info($"Failed to renew Access Token: {e.InnerException?.Message}");
        }
    }

    public void NotifyUserCannotDeleteTeamFolderLocally()
    {
        _uiNotificationService.ShowCannotDeleteTeamFolderLocally();
    }

    public void Restart()
    {
        _application.Restart();
    }

    public void NotifyUserMustNotDeleteSyncFolder()
    {
        // The error window is requested before the notification, so both reach the user for the
        // same event.
        _appToUiCommunicator.SendShowErrorWindow(DialogReason.SyncFolderClear);
        _uiNotificationService.ShowMustNotDeleteSyncFolder();
    }

    public void SetSelectiveSyncActive()
    {
        // The state is taken from sync before the UI enables selective sync, so the UI reflects
        // the updated state.
        _selectiveSyncStatusHelper.SetSelectiveSyncStateFromSync();
        _appToUiCommunicator.EnableSelectiveSync();
        _uiNotificationService.ShowMissingRequiredFolder();
    }

    public void UnlockSingleMultifolder(string folderPath)
    {
        _multifolderFeatureContext.UnlockSingleMultifolder(folderPath);
    }

    public void RemoveSingleMultifolder(string folderPath)
    {
        _multifolderFeatureContext.RemoveBySyncRequest(folderPath);
        _uiNotificationService.ShowBrokenMultifolderConnection(folderPath);
    }

    public void RemoveMultipleMultifolder(List<string> folderPaths)
    {
        // Each path is removed separately. For three paths that means three removals but only one
        // notification, carrying the count 3.
        foreach (var folderPath in folderPaths)
            _multifolderFeatureContext.RemoveBySyncRequest(folderPath);
        
        // Called even for an empty list, which shows a notification with a count of 0.
        _uiNotificationService.ShowMultipleBrokenMultifolderConnections(folderPaths.Count);
    }
}

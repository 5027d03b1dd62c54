/*
 * Connects the sync state machine to its event sources and disconnects it again. WebSocket
 * messages, file system changes, reconnect signals, sync run results and service-stopped
 * notifications each go to the matching trigger method. A lost connection reported by the timed
 * API check and a failed reconnection both map to Cancel. The internet tester, the timed API check
 * and a successful reconnection all map to OnReconnect. UnregisterEvents removes exactly the
 * handlers that RegisterEvents adds.
 */
using Core.Services;
using Sync.Services;
using Sync.WebSocket;

namespace Sync.SyncEngine;

public class SyncStateMachineEventManager : ISyncStateMachineEventManager
{
    private readonly IFileSystemService _fileSystemService;
    private readonly IInternetConnectionTester _internetConnectionTester;
    private readonly IReconnection _reconnection;
    private readonly IServiceStopper _serviceStopper;
    private readonly ISyncRun _syncRun;
    private readonly ISyncStateMachine _syncStateMachine;
    private readonly ITimedApiAvailableCheck _timedApiAvailableCheck;
    private readonly IWebSocketClient _webSocketClient;

    public SyncStateMachineEventManager(ISyncStateMachine syncStateMachine, IWebSocketClient webSocketClient,
        IFileSystemService fileSystemService, IReconnection reconnection, ISyncRun syncRun,
        IServiceStopper serviceStopper, IInternetConnectionTester internetConnectionTester,
        ITimedApiAvailableCheck timedApiAvailableCheck)
    {
        _syncStateMachine = syncStateMachine;
        _webSocketClient = webSocketClient;
        _fileSystemService = fileSystemService;
        _reconnection = reconnection;
        _syncRun = syncRun;
        _serviceStopper = serviceStopper;
        _internetConnectionTester = internetConnectionTester;
        _timedApiAvailableCheck = timedApiAvailableCheck;
    }

    /// <summary>
    /// Each call adds one more set of handlers. Calling it twice without unregistering makes every
    /// event trigger the machine twice.
    /// </summary>
    public void RegisterEvents()
    {
        _webSocketClient.DoorBellMessageReceived += _syncStateMachine.DoorBellMessageReceived;
        _webSocketClient.WebsocketConnectionErrorOccurred += _syncStateMachine.WebsocketConnectionErrorOccurred;
        _webSocketClient.UserPermissionsChangedMessageReceived += _syncStateMachine.UserPermissionsChanged;
        _fileSystemService.FilesystemChanged += _syncStateMachine.FilesystemChanged;
        _internetConnectionTester.OnReconnect += _syncStateMachine.OnReconnect;
        _timedApiAvailableCheck.OnReconnect += _syncStateMachine.OnReconnect;
        // What Cancel does depends on the current state; in Running, for example, it cancels the
        // sync and waits for cancellation.
        _timedApiAvailableCheck.OnLostInternetConnection += _syncStateMachine.Cancel;
        _reconnection.OnReconnectionFailed += _syncStateMachine.Cancel;
        _reconnection.OnReconnectionSucceeded += _syncStateMachine.OnReconnect;
        _syncRun.SyncRunCompleted += _syncStateMachine.OnSyncRunCompleted;
        _syncRun.SyncRunFailed += _syncStateMachine.OnSyncRunFailed;
        _serviceStopper.ServicesStopped += _syncStateMachine.OnServicesStopped;
    }

    /// <summary>
    /// Method-group delegates on the same machine instance compare equal, so each -= removes one
    /// matching handler. It does nothing for a handler that was never added.
    /// </summary>
    public void UnregisterEvents()
    {
        _webSocketClient.DoorBellMessageReceived -= _syncStateMachine.DoorBellMessageReceived;
        _webSocketClient.WebsocketConnectionErrorOccurred -= _syncStateMachine.WebsocketConnectionErrorOccurred;
        _webSocketClient.UserPermissionsChangedMessageReceived -= _syncStateMachine.UserPermissionsChanged;
        _fileSystemService.FilesystemChanged -= _syncStateMachine.FilesystemChanged;
        _internetConnectionTester.OnReconnect -= _syncStateMachine.OnReconnect;
        _timedApiAvailableCheck.OnReconnect -= _syncStateMachine.OnReconnect;
        _timedApiAvailableCheck.OnLostInternetConnection -= _syncStateMachine.Cancel;
        _reconnection.OnReconnectionFailed -= _syncStateMachine.Cancel;
        _reconnection.OnReconnectionSucceeded -= _syncStateMachine.OnReconnect;
        _syncRun.SyncRunCompleted -= _syncStateMachine.OnSyncRunCompleted;
        _syncRun.SyncRunFailed -= _syncStateMachine.OnSyncRunFailed;
        _serviceStopper.ServicesStopped -= _syncStateMachine.OnServicesStopped;
    }
}

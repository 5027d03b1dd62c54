/*
 * Turns sync engine state changes into one session status and announces it. RegisterSessionEvents
 * subscribes SyncStateChanged to the event manager and hooks the refresh-shares worker controller
 * onto SessionStateChanged. Each incoming change is logged and passed to
 * MapSyncStateToSessionState, which writes CurrentSessionStateValue. The setter stores the value
 * under a lock, clears the cached UI notification on a clean idle, and raises SessionStateChanged
 * only when the value really changes. UnregisterSessionEvents removes both subscriptions, so each
 * Register call needs one matching Unregister call.
 */
using App.Core.Services;
using Common.Enumerations;
using Common.Logging;
using Core.Sync;
using Core.Utils.EventManagement;
using System;

namespace App.Core
{
    public class SessionState : ISessionState
    {
        private readonly ILogger _logger;
        private readonly IEventManager _eventManager;
        private readonly IRefreshSharesWorkerController _refreshSharesWorkerController;
        private readonly Notifications.IUiNotificationService _uiNotificationService;

        /// <summary>
        /// Raised from inside the setter's lock, so subscribers run on the thread that changed the
        /// state, while that lock is held.
        /// </summary>
        public event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;

        /// <summary>
        /// Written only under _currentSessionStateLock; the getter reads it without taking the
        /// lock.
        /// </summary>
        private SessionStateValue _currentSessionStateValue;

        private readonly object _currentSessionStateLock = new object();

        public SessionState(
            ILogger logger,
            IEventManager eventManager,
            IRefreshSharesWorkerController refreshSharesWorkerController,
            Notifications.IUiNotificationService uiNotificationService)
        {
            _logger = logger;
            _eventManager = eventManager;
            _refreshSharesWorkerController = refreshSharesWorkerController;
            _uiNotificationService = uiNotificationService;
            // The status starts as Offline until the first sync state change is mapped.
            _currentSessionStateValue = SessionStateValue.Offline;
        }

        public SessionStateValue CurrentSessionStateValue
        {
            get => _currentSessionStateValue;
            set
            {
                // The lock makes compare, store and notify one step, so two threads setting values
                // cannot interleave their notifications.
                lock (_currentSessionStateLock)
                {
                    // Repeated values are dropped: two Running/Uploading updates in a row raise
                    // SessionStateChanged only once.
                    if (_currentSessionStateValue == value)
                    {
                        return;
                    }
                    _currentSessionStateValue = value;

                    // A clean idle clears the last cached UI notification before subscribers hear
                    // of the change; InactiveSyncWithErrors leaves it in place.
                    if (_currentSessionStateValue == SessionStateValue.InactiveSyncWithoutErrors)
                    {
                        _uiNotificationService.ClearLastCachedNotification();
                    }
                    UpdateSessionStateChanged(value);
                }
            }
        }

        private void UpdateSessionStateChanged(SessionStateValue stateValue)
        {
            // With no subscribers nothing is raised; this is the case before RegisterSessionEvents
            // is called, unless someone else subscribed.
            if (SessionStateChanged == null)
            {
                return;
            }

            // A throwing subscriber is logged and swallowed so the setter still completes, but the
            // remaining handlers in the multicast invocation list are not called once one throws.
            try
            {
                SessionStateChanged.Invoke(this, new SessionStateChangedEventArgs(stateValue));
            }
            catch (Exception e)
            {
                _logger.Error("Error OnSessionStateChanged", e);
            }
        }

        /// <summary>
        /// Virtual so a subclass can change the mapping. Every listed SyncState either sets a new
        /// session value or leaves the current one; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected virtual void MapSyncStateToSessionState(SyncStateInformation syncState)
        {
            switch (syncState.SyncState)
            {
                case SyncState.Suspended:
                case SyncState.Paused:
                case SyncState.Offline:
                case SyncState.UsageExceeded:
                case SyncState.RescueModeDone:
                case SyncState.ReadOnlyStorageMode:
                    CurrentSessionStateValue = SessionStateValue.SyncStopped;
                    break;
                case SyncState.ShutdownTriggered:
                case SyncState.Disabled:
                    CurrentSessionStateValue = SessionStateValue.Disabled;
                    break;
                case SyncState.Running:
                    // Running is refined by the transfer state, e.g. Running with Downloading
                    // becomes DownSyncInProgress.
                    CurrentSessionStateValue = MapRunningStateToSessionState(syncState.SyncTransferState);
                    break;
                case SyncState.Idle:
                case SyncState.Success:
                    // Idle and Success split on HasFatalErrors: with fatal errors the result is
                    // InactiveSyncWithErrors, so the cached notification is kept.
                    CurrentSessionStateValue = syncState.HasFatalErrors ? SessionStateValue.InactiveSyncWithErrors : SessionStateValue.InactiveSyncWithoutErrors;
                    break;
                case SyncState.NoUpdateAvailable:
                case SyncState.UpdateDelayed:
                    CurrentSessionStateValue = SessionStateValue.BlockedByPackageManager;
                    break;
                case SyncState.PartialError:
                case SyncState.InsufficientStorage:
                    CurrentSessionStateValue = SessionStateValue.InactiveSyncWithErrors;
                    break;
                case SyncState.StorageFullWarning:
                case SyncState.SyncDisabledWarning:
                    CurrentSessionStateValue = SessionStateValue.Warning;
                    break;
                case SyncState.ApiNotAvailable:
                    CurrentSessionStateValue = SessionStateValue.ApiNotAvailable;
                    break;
                case SyncState.Reconnecting:
                case SyncState.WaitForCancellation:
                case SyncState.WaitForPause:
                case SyncState.WaitForSuspended:
                case SyncState.WaitForDisabled:
                case SyncState.WaitForOffline:
                case SyncState.WaitForInsufficientStorage:
                case SyncState.WaitForReconnecting:
                case SyncState.WaitForApiNotAvailable:
                    // Passing states: the session state stays until the state they lead to comes.
                    break;
                default:
                    throw new ArgumentOutOfRangeException(syncState.ToString());
            }
        }

        /// <summary>
        /// Maps the four known transfer states one to one; an unknown value throws, and the session
        /// value is then left unchanged.
        /// </summary>
        private static SessionStateValue MapRunningStateToSessionState(SyncTransferState syncTransferState)
        {
            switch (syncTransferState)
            {
                case SyncTransferState.Downloading:
                    return SessionStateValue.DownSyncInProgress;
                case SyncTransferState.Uploading:
                    return SessionStateValue.UpSyncInProgress;
                case SyncTransferState.NoTransfer:
                    return SessionStateValue.SyncInProgress;
                case SyncTransferState.StandBy:
                    return SessionStateValue.Presyncing;
                default:
                    throw new ArgumentOutOfRangeException(syncTransferState.ToString());
            }
        }

        /// <summary>
        /// Handler for the event manager: only the new state is mapped, and the old one is used
        /// just for the log line.
        /// </summary>
        private void SyncStateChanged(SyncStateInformation oldState, SyncStateInformation newState)
        {
            _logger.Info($"SyncStateChanged from:{oldState.SyncState} to {newState.SyncState}");
            MapSyncStateToSessionState(newState);
        }

        public void RegisterSessionEvents()
        {
            _logger.Info("Register Events");
            // Both subscriptions are added again on every call, so calling this twice makes each
            // handler run twice per change.
            _eventManager.SyncStateChanged += SyncStateChanged;
            SessionStateChanged += _refreshSharesWorkerController.OnSessionStateChangedStartStopOrIgnore;

        }

        public void UnregisterSessionEvents()
        {
            _logger.Info("Unregister session events");
            // Removes one subscription of each handler added by RegisterSessionEvents.
            _eventManager.SyncStateChanged -= SyncStateChanged;
            SessionStateChanged -= _refreshSharesWorkerController.OnSessionStateChangedStartStopOrIgnore;
        }
    }
}

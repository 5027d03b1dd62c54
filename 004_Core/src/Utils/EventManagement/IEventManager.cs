/*
 * Declares the in-process event hub: logout and sync-state-changed events with their delegate
 * types, and Raise methods for logout, no internet connection, state change and API not available.
 */
using Core.Sync;

namespace Core.Utils.EventManagement
{
    public delegate void LogoutOnTokenExpirationEventHandler(string logoutReason);

    /// <summary>
    /// Carries the old and the next state, the same pair that PushSyncStateInformationToApp sends
    /// across the process boundary.
    /// </summary>
    public delegate void OnSyncStateChanged(SyncStateInformation oldState, SyncStateInformation nextState);

    public interface IEventManager
    {
        event LogoutOnTokenExpirationEventHandler LogoutEvent;
        event OnSyncStateChanged SyncStateChanged;

        void RaiseLogout(string logoutReason);

        void RaiseNoInternetConnectionEvent();

        void RaiseSyncStateChanged(SyncStateInformation oldState, SyncStateInformation nextState);

        void RaiseApiNotAvailableEvent();
    }
}

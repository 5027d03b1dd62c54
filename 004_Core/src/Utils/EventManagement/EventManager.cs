/*
 * Central hub for application notifications. Logout and sync-state changes are instance events
 * raised through instance methods. Every other notification is a static event, shared by all
 * instances, with static raisers. Raising with no subscribers does nothing. Handlers run
 * synchronously on the raising thread, so an exception thrown in a handler reaches the caller of
 * the raise method.
 */
using Core.Sync;

namespace Core.Utils.EventManagement
{
    public class EventManager : IEventManager
    {
        public event LogoutOnTokenExpirationEventHandler LogoutEvent;
        public event OnSyncStateChanged SyncStateChanged;

        public void RaiseLogout(string logoutReason)
        {
            LogoutEvent?.Invoke(logoutReason);
        }

        /// <summary>
        /// An instance method that fires the static event, with the same effect as the static
        /// RaiseNoInternetConnection.
        /// </summary>
        public void RaiseNoInternetConnectionEvent()
        {
            NoInternetConnectionEvent?.Invoke();
        }

        /// <summary>
        /// An instance method that fires the static event, with the same effect as the static
        /// RaiseApiNotAvailable.
        /// </summary>
        public void RaiseApiNotAvailableEvent()
        {
            ApiNotAvailableEvent?.Invoke();
        }

        public void RaiseSyncStateChanged(SyncStateInformation oldState, SyncStateInformation nextState)
        {
            SyncStateChanged?.Invoke(oldState, nextState);
        }

        public delegate void NoInternetConnectionEventHandler();

        public delegate void ApiNotAvailableEventHandler();

        public delegate void NotEnoughFreeSpaceEventHandler();

        public delegate void ShowFailedToLoadLoginPageEventHandler();

        public delegate void SslUntrustedErrorEventHandler();
        
        public delegate void ShowFailedLoginEventHandler();
        
        public delegate void OnDemandErrorEventHandler();
        
        /// <summary>
        /// Static events: a subscription stays attached until it is removed explicitly and is not
        /// tied to any EventManager instance.
        /// </summary>
        public static event NoInternetConnectionEventHandler NoInternetConnectionEvent;
        
        public static event ApiNotAvailableEventHandler ApiNotAvailableEvent;
        
        public static event NotEnoughFreeSpaceEventHandler NotEnoughFreeSpaceEvent;
        
        /// <summary>
        /// These two events reuse the login-page handler delegate type, which takes no arguments.
        /// </summary>
        public static event ShowFailedToLoadLoginPageEventHandler ShowFailedToAddMountingPointEvent;
        
        public static event ShowFailedToLoadLoginPageEventHandler ShowWebsocketConnectionErrorEvent;

        public static event SslUntrustedErrorEventHandler SslUntrustedErrorEvent;

        public static event ShowFailedLoginEventHandler ShowFailedLoginEvent;
        
        public static event OnDemandErrorEventHandler OnDemandErrorEvent;

        public static void RaiseWebsocketConnectionError()
        {
            ShowWebsocketConnectionErrorEvent?.Invoke();
        }
        
        public static void RaiseShowFailedToAddMountingPoint()
        {
            ShowFailedToAddMountingPointEvent?.Invoke();
        }

        public static void RaiseNoInternetConnection()
        {
            NoInternetConnectionEvent?.Invoke();
        }

        public static void RaiseApiNotAvailable()
        {
            ApiNotAvailableEvent?.Invoke();
        }

        /// <summary>
        /// Raises NotEnoughFreeSpaceEvent even though its name has no Raise prefix.
        /// </summary>
        public static void NotEnoughFreeSpace()
        {
            NotEnoughFreeSpaceEvent?.Invoke();
        }

        public static void RaiseSslUntrustedError()
        {
            SslUntrustedErrorEvent?.Invoke();
        }
        
        public static void RaiseOnDemandError()
        {
            OnDemandErrorEvent?.Invoke();
        }
        
        public static void ShowFailedLogin()
        {
            ShowFailedLoginEvent?.Invoke();
        }
    }
}

/*
 * Turns application events into user notifications and session actions. SubscribeToEvents attaches
 * handlers to static EventManager events, to the injected event manager's LogoutEvent and to
 * SessionStateChanged, and UnsubscribeFromEvents detaches the same ten handlers. Most handlers
 * forward to a single IUiNotificationService method. An untrusted-SSL error also raises a logout
 * on the injected event manager from a background task when a user is cached, and the logout
 * handler logs the session out and then initializes it again.
 */
using System.Threading.Tasks;
using App.Core;
using App.Core.App;
using App.Core.Services;
using Common.Logging;
using Common.UserManagement;
using Core.Utils.EventManagement;
using App.Core.Notifications;

namespace Pririnor.App.Services
{
    public class EventListener : IEventListener
    {
        private readonly ISession                   _session;
        private readonly ISessionState              _sessionState;
        private readonly IEventManager              _eventManager;
        private readonly IUiNotificationService     _uiNotificationService;
        private readonly IUserCache                 _userCache;
        private readonly ILogger                    _logger;

        /// <summary>
        /// Dependencies are stored as given and none is checked for null, so a null one fails only
        /// when a handler uses it.
        /// </summary>
        public EventListener(ISession session, ISessionState sessionState, IEventManager eventManager, IUiNotificationService uiNotificationService, IUserCache userCache, ILogger logger)
        {
            _session    = session;
            _sessionState = sessionState;
            _eventManager = eventManager;
            _uiNotificationService = uiNotificationService;
            _userCache = userCache;
            _logger = logger;
        }

        /// <summary>
        /// Call once per UnsubscribeFromEvents: events keep duplicate handlers, so subscribing
        /// twice makes each notification show twice. The static EventManager events also keep this
        /// instance reachable until it unsubscribes.
        /// </summary>
        public void SubscribeToEvents()
        {
            EventManager.NoInternetConnectionEvent     += EventManagerOnNoInternetConnectionEvent;
            EventManager.ApiNotAvailableEvent          += EventManagerOnApiNotAvailableEvent;
            EventManager.NotEnoughFreeSpaceEvent       += EventManagerOnNotEnoughFreeSpaceEvent;
            EventManager.OnDemandErrorEvent            += EventManagerOnOnDemandErrorEvent;
            EventManager.ShowFailedLoginEvent          += EventManagerOnShowFailedLoginEvent;
            EventManager.ShowFailedToAddMountingPointEvent += EventManagerOnShowFailedToAddMountingPointEvent;
            EventManager.ShowWebsocketConnectionErrorEvent += EventManagerOnShowWebsocketConnectionErrorEvent;
            EventManager.SslUntrustedErrorEvent        += EventManagerOnSslUntrustedErrorEvent;
            _eventManager.LogoutEvent                  += EventManagerOnLogoutEvent;
            _sessionState.SessionStateChanged          += OnSessionStateChangedUpdateBalloonMessage;
        }

        /// <summary>
        /// Must mirror SubscribeToEvents handler for handler; any handler left attached keeps
        /// firing after this call.
        /// </summary>
        public void UnsubscribeFromEvents()
        {
            EventManager.NoInternetConnectionEvent     -= EventManagerOnNoInternetConnectionEvent;
            EventManager.ApiNotAvailableEvent          -= EventManagerOnApiNotAvailableEvent;
            EventManager.NotEnoughFreeSpaceEvent       -= EventManagerOnNotEnoughFreeSpaceEvent;
            EventManager.OnDemandErrorEvent            -= EventManagerOnOnDemandErrorEvent;
            EventManager.ShowFailedLoginEvent          -= EventManagerOnShowFailedLoginEvent;
            EventManager.ShowFailedToAddMountingPointEvent -= EventManagerOnShowFailedToAddMountingPointEvent;
            EventManager.ShowWebsocketConnectionErrorEvent -= EventManagerOnShowWebsocketConnectionErrorEvent;
            EventManager.SslUntrustedErrorEvent        -= EventManagerOnSslUntrustedErrorEvent;
            _eventManager.LogoutEvent                  -= EventManagerOnLogoutEvent;
            _sessionState.SessionStateChanged          -= OnSessionStateChangedUpdateBalloonMessage;
        }

        /// <summary>
        /// Shows the failed-login notice, logs the session out with the received reason, and only
        /// after Logout returns calls Initialize on the same session.
        /// </summary>
        private void EventManagerOnLogoutEvent(string logoutReason)
        {
            _uiNotificationService.ShowFailedLogin();
            _session.Logout(logoutReason);

            _session.Initialize();
        }

        private void EventManagerOnNoInternetConnectionEvent()
        {
            _uiNotificationService.ShowNoInternetConnection();
        }

        private void EventManagerOnApiNotAvailableEvent()
        {
            _uiNotificationService.ShowApiNotAvailable();
        }

        private void EventManagerOnNotEnoughFreeSpaceEvent()
        {
            _uiNotificationService.ShowNotEnoughSpace();
        }

        private void EventManagerOnOnDemandErrorEvent()
        {
            _uiNotificationService.ShowOnDemandError();
        }

        private void EventManagerOnShowFailedLoginEvent()
        {
            _uiNotificationService.ShowFailedLogin();
        }

        private void EventManagerOnShowFailedToAddMountingPointEvent()
        {
            _uiNotificationService.ShowFailedToAddMountingPoint();
        }

        private void EventManagerOnShowWebsocketConnectionErrorEvent()
        {
            _uiNotificationService.ShowWebsocketConnectionError();
        }

        /// <summary>
        /// Shows the SSL error first, then requests a logout through _eventManager.RaiseLogout, the
        /// same manager whose LogoutEvent this class handles.
        /// </summary>
        private void EventManagerOnSslUntrustedErrorEvent()
        {
            _uiNotificationService.ShowSslUntrustedError();
            RaiseLogoutEventAfterSslError();
        }

        /// <summary>
        /// Sender and event arguments are ignored; the state is read from
        /// _session.CurrentSessionState at the time the handler runs.
        /// </summary>
        private void OnSessionStateChangedUpdateBalloonMessage(object sender, SessionStateChangedEventArgs sessionStateChangedEventArgs)
        {
            UpdateBalloonMessageSessionStateText();
        }
        
        /// <summary>
        /// Only InactiveSyncWithErrors updates the balloon; every other state leaves it unchanged.
        /// </summary>
        private void UpdateBalloonMessageSessionStateText()
        {
            switch (_session.CurrentSessionState)
            {
                case Common.Enumerations.SessionStateValue.InactiveSyncWithErrors:
                    _uiNotificationService.ShowSyncIdleWithErrors();
                    break;
            }
        }

        /// <summary>
        /// Nothing happens when no user is cached. The logout is raised on a thread-pool task, so
        /// this handler returns without waiting for logout handlers; the catch covers only the user
        /// lookup and the scheduling, not work inside the task.
        /// </summary>
        private void RaiseLogoutEventAfterSslError()
        {
            try
            {
                if (_userCache.GetCurrentUser() != null)
                {
                    // Local function passed to Task.Run as the task body, carrying a fixed logout
                    // reason.
                    void RaiseLogout()
                    {
                        _eventManager.RaiseLogout("Logout on ssl untrusted error.");
                    }

                    Task.Run(RaiseLogout);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Exception in RaiseLogoutEventAfterSslError.", e);
            }
        }
    }
}

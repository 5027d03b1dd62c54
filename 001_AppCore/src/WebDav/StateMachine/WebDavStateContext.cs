/*
 * Tracks the current WebDAV feature state and forwards each feature event to the state object that
 * the resolver created for that state. GotoState swaps that object, gives it this context through
 * its Context property, runs its Enter logic and then publishes the new State value. Initialize
 * must run first: until a state object exists, every forwarding method would dereference null.
 */
using Common.Adapter;
using Common.Extensions;
using Common.Logging;
using System.Linq;

namespace App.Core.WebDav.StateMachine
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using ILogger = Common.Logging.ILogger;

    public class WebDavStateContext : IWebDavStateContext, INotifyPropertyChanged
    {
        private readonly IStateResolver _stateResolver;
        private readonly ILogger _logger;
        private readonly ITask _task;
        /// <summary>
        /// Replaced on each GotoState. Every event method delegates to whichever instance is
        /// current.
        /// </summary>
        private IState _currentStateInstance;
        private WebDavStates _state;

        public event PropertyChangedEventHandler PropertyChanged;

        public WebDavStates State
        {
            get => _state;
            set
            {
                _state = value;
                OnPropertyChanged();
            }
        }

        public WebDavStateContext(IStateResolver stateResolver, ILogger logger, ITask task)
        {
            _stateResolver = stateResolver;
            _logger = logger;
            _task = task;
        }

        public void Initialize()
        {
            GotoState(WebDavStates.FeatureNotAvailable);
        }

        public void GotoState(WebDavStates nextState)
        {
            // A fresh state object is resolved on each transition, even when re-entering the same
            // state.
            _currentStateInstance = _stateResolver.Create(nextState);
            _currentStateInstance.Context = this;

            // State still holds the previous value here, so the log shows both old and new.
            _logger.Info($"{nameof(WebDavStateContext)}: Processing state change from <{State}> to <{nextState}>.", null);
            _currentStateInstance.Enter();

            // Assigned only after Enter returns, so listeners see the change only once the new
            // state has been entered.
            State = nextState;
        }

        public void EnableFeature()
        {
            _currentStateInstance.EnableFeature();
        }

        public void ConfigurationSaved()
        {
            _currentStateInstance.ConfigurationSaved();
        }

        public void ConfigurationDeleted()
        {
            _currentStateInstance.ConfigurationDeleted();
        }

        public void ConfigurationUpdated()
        {
            _currentStateInstance.ConfigurationUpdated();
        }

        public void DisableFeature()
        {
            _currentStateInstance.DisableFeature();
        }

        public void UninitializeFeature()
        {
            _currentStateInstance.UninitializeFeature();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The event is raised through _task.Run instead of directly, and PropertyChanged is
            // read when that delegate executes.
            _task.Run(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
        }
    }
}

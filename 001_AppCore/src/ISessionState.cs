using App.Core.Services;
using Common.Enumerations;

namespace App.Core
{
    /// <summary>
    /// The session status shown to the user, derived from the sync engine's state.
    /// </summary>
    public interface ISessionState
    {
        event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;

        SessionStateValue CurrentSessionStateValue { get; set; }

        void RegisterSessionEvents();

        void UnregisterSessionEvents();
    }
}

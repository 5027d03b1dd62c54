/*
 * Finds a hub action by its type; the result is nullable when none matches.
 */
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication
{
    public interface IActionRepository
    {
        public IHubAction? FindAction<TActionType>() where TActionType : IHubAction;
    }
}

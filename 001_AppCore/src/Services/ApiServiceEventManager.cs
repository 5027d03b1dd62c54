/*
 * Passes API-level events on. Logout is raised through the injected event manager on a thread-pool
 * task the caller does not wait for, while SSL trust errors go to the static EventManager.
 */
using System.Threading.Tasks;
using Core.API;
using Core.Utils.EventManagement;

namespace App.Core.Services;

public class ApiServiceEventManager : IApiServiceEventManager
{
    private readonly IEventManager _eventManager;

    public ApiServiceEventManager(IEventManager eventManager)
    {
        _eventManager = eventManager;
    }

    public void RaiseLogout(string logoutReason)
    {
        Task.Run(() => _eventManager.RaiseLogout(logoutReason));
    }

    public void RaiseSslUntrustedError()
    {
        EventManager.RaiseSslUntrustedError();
    }
}

/*
 * A single void call with no arguments; callers get no result back.
 */
namespace App.Core.HubCommunication.LifetimeManagement
{
    public interface IUiProcessKiller
    {
        void KillAllUIs();
    }
}

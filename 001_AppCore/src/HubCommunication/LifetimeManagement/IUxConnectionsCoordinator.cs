/*
 * Two awaitable operations and one synchronous call that removes the UI-exit event registration.
 */
namespace App.Core.HubCommunication.LifetimeManagement
{
    public interface IUxConnectionsCoordinator
    {
        Task StartUpAsync();

        Task RestartUi();

        void DeRegisterUiExitedEvent();
    }
}

/*
 * Starts the UI for a port and asynchronously yields a string.
 */
namespace App.Core.HubCommunication.LifetimeManagement.ProcessManagement
{
    public interface IUxProcessFactory
    {
        Task<string> StartModernUi(int port);
    }
}

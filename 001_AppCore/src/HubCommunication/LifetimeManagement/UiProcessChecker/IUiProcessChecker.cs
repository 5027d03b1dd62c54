/*
 * Answers with a bool whether a UI process is running.
 */
namespace App.Core.HubCommunication.LifetimeManagement.UiProcessChecker
{
    public interface IUiProcessChecker
    {
        bool IsUiProcessRunning();
    }
}

/*
 * Watching starts with an int interval and can be stopped; UxCalled takes no input, and OnUxDied
 * is a standard EventHandler.
 */
namespace App.Core.HubCommunication.LifetimeManagement
{
    public interface IUxLifetimeWatcher
    {
        event EventHandler OnUxDied;

        void BeginWatching(int intervalTimeMs);

        void StopWatching();

        void UxCalled();
    }
}

/*
 * Tracks connections by id string. The add and remove calls report success as a bool, and changes
 * are raised through a ClientConnectionChanged event.
 */
namespace App.Core.HubCommunication.Interfaces
{
    public interface ISingleConnectionManager
    {
        bool HasActiveConnection { get; }

        event ClientConnectionChanged UiConnectionChanged;

        bool TryAddConnection(string connectionId);

        bool TryRemoveConnection(string connectionId);
    }
}

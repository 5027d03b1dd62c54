/*
 * Tracks at most one connection id. Adding fails while an id is held, removing works only for the
 * held id, and each successful change raises UiConnectionChanged with the new active state.
 */
using App.Core.HubCommunication.Interfaces;

namespace Hub;

public class SingleConnectionManager : ISingleConnectionManager
{
    public event ClientConnectionChanged UiConnectionChanged;

    private string _communicationConnection;

    /// <summary>
    /// An empty id counts as no connection. Adding an empty id therefore succeeds, but it leaves
    /// this false.
    /// </summary>
    public bool HasActiveConnection => !string.IsNullOrEmpty(_communicationConnection);

    public bool TryAddConnection(string connectionId)
    {
        if (HasActiveConnection)
        {
            return false;
        }

        _communicationConnection = connectionId;
        RaiseUiConnectionChanged();
        return true;
    }

    public bool TryRemoveConnection(string connectionId)
    {
        // Calling with null while nothing is held matches the null field, so the call returns true
        // and raises the event again.
        if (connectionId != _communicationConnection)
        {
            return false;
        }

        _communicationConnection = null;
        RaiseUiConnectionChanged();
        return true;
    }

    private void RaiseUiConnectionChanged() => UiConnectionChanged?.Invoke(HasActiveConnection);
}

/*
 * Event data for a received doorbell message. It holds three strings that only the constructor
 * sets.
 */
namespace Sync.WebSocket;

public class DoorBellMessageReceivedEventArgs : EventArgs
{
    public DoorBellMessageReceivedEventArgs(string subsId, string tldChash, string tldMhash)
    {
        SubsId = subsId;
        TldChash = tldChash;
        TldMhash = tldMhash;
    }

    public string SubsId { get; private set; }

    public string TldChash { get; private set; }

    public string TldMhash { get; private set; }
}

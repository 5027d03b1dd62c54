/*
 * Declares a host that starts on a given port, stops, and exposes its communication port.
 */
namespace Sync.IPC;

public interface IAppToSyncCommunicationHost
{
    int CommunicationPort { get; }
    void Start(int port);
    void Stop();
}

/*
 * Declares starting on a port, starting an app-to-sync client on a port, closing, and reporting
 * the port.
 */
namespace Sync.IPC;

public interface ISyncToAppCommunicationClient
{
    int CommunicationPort { get; }
    void Start(int port);
    void StartAppToSyncClient(int port);
    void Close();
}

/*
 * Started on a port and stopped with no arguments; it reports its port through CommunicationPort.
 */
namespace App.Core.IPC
{
    public interface ISyncToAppCommunicationHost
    {
        void Start(int port);
        void Stop();
        int CommunicationPort { get; }
    }
}

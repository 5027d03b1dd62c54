/*
 * Starts on an int port and closes with no arguments or result.
 */
namespace App.Core.IPC
{
    public interface IAppToSyncCommunicationClient
    {
        void Start(int port);
        void Close();
    }
}

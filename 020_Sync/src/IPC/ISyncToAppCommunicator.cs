/*
 * Extends the sync-to-app contract with a setter for a channel that implements that same contract.
 */
using Core.IPC;

namespace Sync.IPC;

public interface ISyncToAppCommunicator : ISyncToAppCommunicationContract
{
    void SetChannel(ISyncToAppCommunicationContract syncToAppCommunicationContract);
}

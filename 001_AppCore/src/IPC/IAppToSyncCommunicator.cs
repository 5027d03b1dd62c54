/*
 * Extends IAppToSyncCommunicationContract and receives another object of that same contract
 * through SetChannel, alongside connection and close members.
 */
using Core.IPC;

namespace App.Core.IPC
{
    public interface IAppToSyncCommunicator : IAppToSyncCommunicationContract
    {
        bool IsConnectionEstablished { get; }

        void SetChannel(IAppToSyncCommunicationContract communicationChannel);

        void WaitForPipeInitialization();

        void Close();

        void EnableSyncUnsafe();
    }
}

/*
 * WCF service contract for the cross-app host; each operation can be called remotely through a
 * channel made by ICrossAppHostChannelFactory.
 */
using Core.IPC;
using System.ServiceModel;

namespace App.Core.CrossAppIPC
{
    [ServiceContract]
    [ContractBehavior]
    public interface ICrossAppHost
    {
        [OperationContract]
        void OpenDiskIfPossible();

        [OperationContract]
        void OpenLoginIfNeeded();

        [OperationContract]
        void EnsureUiIsRunning();

        [OperationContract]
        void StartCameraUpload(string[] applicationArgs);
    }
}

/*
 * Client side of the cross-app link; its Try methods mirror the ICrossAppHost operations over a
 * channel PrepareChannel sets up.
 */
using Core.IPC;
using System.ServiceModel;

namespace App.Core.CrossAppIPC
{
    public interface ICrossAppCommunicationClient
    {
        void TryOpenLocalDir();

        void TryLogin();

        void TryEnsureUiIsRunning();

        void TryStartCameraUpload(string[] applicationArgs);

        void PrepareChannel();
    }
}

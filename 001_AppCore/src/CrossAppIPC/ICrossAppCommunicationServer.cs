/*
 * Opens and closes the cross-app host, and is disposable so the host can be released.
 */
namespace App.Core.CrossAppIPC
{
    public interface ICrossAppCommunicationServer : IDisposable
    {
        void CreateCrossAppHost();

        void CloseCrossAppHost();
    }
}

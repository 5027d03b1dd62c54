using App.Core.IPC;
using System.Linq;

namespace App.Core.HubCommunication.Synchronization
{
    internal class ErrorPathProvider
    {
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;

        public ErrorPathProvider(IAppToSyncCommunicator appToSyncCommunicator)
        {
            _appToSyncCommunicator = appToSyncCommunicator;
        }

        public ErrorPathCollection GetErrorPaths()
        {
            var errorItems = _appToSyncCommunicator.GetErrorsToNotify();
            // Keys by ApiPath, falling back to LocalPath. ToDictionary throws if two items share a
            // key or if both paths are null.
            var errorPathsDictionary = errorItems.ToDictionary(e => e.ApiPath ?? e.LocalPath);

            return new ErrorPathCollection(
                errorPathsDictionary.Keys
            );
        }
    }
}

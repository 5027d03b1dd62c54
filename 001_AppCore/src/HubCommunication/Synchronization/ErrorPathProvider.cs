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
            // Keys by ApiPath, falling back to LocalPath. Items with no key are skipped and only the
            // first item for each key is kept.
            var errorPathsDictionary = errorItems
                .Where(e => (e.ApiPath ?? e.LocalPath) != null)
                .GroupBy(e => e.ApiPath ?? e.LocalPath)
                .ToDictionary(group => group.Key, group => group.First());

            return new ErrorPathCollection(
                errorPathsDictionary.Keys
            );
        }
    }
}

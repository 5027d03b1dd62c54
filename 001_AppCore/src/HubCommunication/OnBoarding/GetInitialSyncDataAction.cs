/*
 * Answers the UI's request for initial-sync defaults by sending the sync folder path to propose
 * and the app's sync folder name. The path comes from the configured sync folder once it is
 * initialized; otherwise the service's default path is used.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Services.AppService;
using Core.Sync;
using Hub.Common;
using Hub.Common.MessageData;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.OnBoarding
{
    public class GetInitialSyncDataAction : IHubAction
    {
        private readonly ISyncFolder _syncFolder;
        private readonly IAppService _appService;

        public GetInitialSyncDataAction(ISyncFolder syncFolder, IAppService appService)
        {
            this._syncFolder = syncFolder;
            _appService = appService;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var data = new InitialSyncData()
            {
                SyncFolderPath = GetSyncFolderPath(),
                AppName = _appService.SyncFolderName
            };

            await channel.Send(HubMessageNames.App2Ui.INITIAL_SYNC_AVAILABLE_SPACE, data);
        }

        private string GetSyncFolderPath()
        {
            // Before initialization, SyncFolderPath is not relied on. The default path from the
            // app service is offered instead, so a first-time user gets a suggested location.
            if (_syncFolder.IsInitialized())
            {
                return _syncFolder.SyncFolderPath;
            }

            return _appService.DefaultSyncFolderPath;
        }
    }
}

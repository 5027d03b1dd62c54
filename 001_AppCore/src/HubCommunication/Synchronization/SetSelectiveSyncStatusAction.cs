/*
 * Applies the selective sync choice sent by the UI. With an open connection and a current user,
 * multifolder nodes are removed from the request's nodes. The status helper then sets the active
 * flag and subscriptions, and sync is enabled. The request object, including the filtered nodes,
 * is then sent back to the UI as the selective sync flag.
 */
using Hub.Common;
using Hub.Common.MessageData;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.UserManagement;
using App.Core.IPC;
using App.Core.SelectiveSync;
using Common.Logging;
using System.Threading.Tasks;
using Core.IPC;

namespace App.Core.HubCommunication.Synchronization
{
    public class SetSelectiveSyncStatusAction : IHubAction
    {
        private readonly IUserCache _userCache;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ISelectiveSyncStatusHelper _selectiveSyncStatusHelper;
        private readonly ILogger _logger;

        public SetSelectiveSyncStatusAction(
            IUserCache userCache,
            IAppToSyncCommunicator appToSyncCommunicator,
            ISelectiveSyncStatusHelper selectiveSyncStatusHelper,
            ILogger logger)
        {
            _userCache = userCache;
            _appToSyncCommunicator = appToSyncCommunicator;
            _selectiveSyncStatusHelper = selectiveSyncStatusHelper;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var request = channel.GetMessageData<SelectiveSyncState>();

            if (_appToSyncCommunicator.IsConnectionEstablished)
            {
                if (!_userCache.HasCurrentUser())
                {
                    // With no current user, the action returns before sending, so the UI gets no
                    // reply.
                    return;
                }
                // The filtered list replaces request.Nodes, so the reply sent below also lacks the
                // multifolder nodes.
                request.Nodes = _selectiveSyncStatusHelper.FilterOutMultifolder(request.Nodes);
                _logger.Info("Try set selective sync state wit subscriptions, with request on sync");
                try
                {
                    _selectiveSyncStatusHelper.SetSelectiveSyncStateWithSubscriptions(request.IsActive, request.Nodes);
                    _logger.Info("Set selective sync state with subscriptions");
                    // EnableSync runs only after the state has been set without an exception.
                    _appToSyncCommunicator.EnableSync();
                }
                catch (IpcCommunicationException ex)
                {
                    _logger.Warn(ex.Message, ex);
                }
            }
            else
            {
                _logger.Warn("Action SetSelectiveSyncStatusAction called with Closed A2SCommunicator. This should not happen.");
            }

            await channel.Send(HubMessageNames.App2Ui.K2U_SetSelectiveSyncFlag, request);
        }
    }
}

/*
 * Reports to the UI whether team folder sync is enabled for the current user, taking the flag from
 * the cached user. When no user is cached, the action returns without sending anything, so the
 * request gets no reply.
 */
using System.Threading.Tasks;
using Hub.Common;
using Hub.Common.MessageData;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.UserManagement;

namespace App.Core.HubCommunication.Synchronization
{
    public class GetTeamFolderStateAction : IHubAction
    {
        private readonly IUserCache _userCache;

        public GetTeamFolderStateAction(IUserCache userCache)
        {
            _userCache = userCache;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var currentUser = _userCache.GetCurrentUser();
            if (currentUser == null)
            {
                return;
            }
            var result = new TeamFolderSyncData
            {
                IsActive = currentUser.IsTeamFolderSyncEnabled
            };
            await channel.Send(HubMessageNames.App2Ui.K2U_TeamFolderSyncActiveState, result);
        }
    }
}

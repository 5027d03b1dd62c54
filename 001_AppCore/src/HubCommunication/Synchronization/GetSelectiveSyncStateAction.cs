/*
 * Reports to the UI whether selective sync is active for the current user, taking the flag from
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
    public class GetSelectiveSyncStateAction : IHubAction
    {
        private readonly IUserCache _userCache;

        public GetSelectiveSyncStateAction(IUserCache userCache)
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
            var result = new SelectiveSyncState
            {
                IsActive = currentUser.IsSelectiveSyncActive
            };
            await channel.Send(HubMessageNames.App2Ui.K2U_SetSelectiveSyncFlag, result);
        }
    }
}

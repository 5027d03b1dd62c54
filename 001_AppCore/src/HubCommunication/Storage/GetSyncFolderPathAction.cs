/*
 * Answers the UI's request for the sync folder location by reading the current user from the cache
 * and sending that user's SyncFolderPath back on the channel.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.UserManagement;
using Hub.Common;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Storage;

public class GetSyncFolderPathAction : IHubAction
{
    private readonly IUserCache _userCache;

    public GetSyncFolderPathAction(IUserCache userCache)
    {
        _userCache = userCache;
    }
    
    public async Task Execute (HubActionChannel channel)
    {
        var user = _userCache.GetCurrentUser();
        // A null current user yields a null path rather than an exception.
        var message = new SyncFolderPathData()
        {
            SyncFolderPath = user?.SyncFolderPath
        };
        await channel.Send(App2Ui.SyncFolderPath, message);
    }
}

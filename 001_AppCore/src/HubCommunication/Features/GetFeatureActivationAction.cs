/*
 * Sends the UI which features are active for the current user: backup, crypt, drive, and whether a
 * user key exists. With no current user, the FeatureData is sent exactly as constructed.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.UserManagement;
using Core.Crypt;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Features;

public class GetFeatureActivationAction : IHubAction
{
    private readonly IUserCache _userCache;
    private readonly IUserKeyManager _userKeyManager;

    public GetFeatureActivationAction(IUserCache userCache, IUserKeyManager userKeyManager)
    {
        _userCache = userCache;
        _userKeyManager = userKeyManager;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var currentUser = _userCache.GetCurrentUser();
        var featureData = new FeatureData();

        if (currentUser != null)
        {
            featureData.HasBackup = currentUser.HasBackupEnabled;
            featureData.HasCrypt = currentUser.HasCryptEnabled;
            featureData.HasDrive = currentUser.IsWebDavFeatureEnabled;
            // The key flag comes from the key manager rather than from the user object, unlike the
            // other three flags.
            featureData.HasKey = _userKeyManager.HasUserKey;
        }

        await channel.Send(HubMessageNames.App2Ui.FeatureActivationResponse, featureData);
    }
}

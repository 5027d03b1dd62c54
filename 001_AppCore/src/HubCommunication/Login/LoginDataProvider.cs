/*
 * Builds the login-info payload that GetLoginInfoAction and LoginAction send to the UI. It reads
 * the current user from the user cache. If one exists, it fills profile, feature, tracking and
 * machine groups from the user, the key manager, the tracking-id hasher and the operating-system
 * service. With no cached user, it returns a freshly constructed object whose members keep their
 * defaults.
 */
using Common.Services.OperationSystemService;
using Common.UserManagement;
using Core.Crypt;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Login;

public class LoginDataProvider : ILoginDataProvider
{
    private readonly IUserCache _userCache;
    private readonly IUserKeyManager _userKeyManager;
    private readonly IUserTrackingId _userTrackingId;
    private readonly IOperationSystemService _operationSystemService;

    public LoginDataProvider(IUserCache userCache, IUserKeyManager userKeyManager, IUserTrackingId userTrackingId, IOperationSystemService operationSystemService)
    {
        _userCache = userCache;
        _userKeyManager = userKeyManager;
        _userTrackingId = userTrackingId;
        _operationSystemService = operationSystemService;
    }

    public GetLoginInfoResponseData CreateLoginInfoResponseData()
    {
        var user = _userCache.GetCurrentUser();
        var loginInfo = new GetLoginInfoResponseData();

        if (user != null)
        {
            // Alias receives the user's alias folder path, while the plain alias goes to
            // ProfileData.UserName. TrackingEnabled is true only for the Accepted consent state;
            // every other state gives false. HasKey comes from the key manager, not from the user
            // object.
            loginInfo = new GetLoginInfoResponseData
            {
                IsLoggedIn = user.IsLoggedIn,
                Alias = user.CurrentAliasFolderPath,
                ProfileData = new ProfileData
                {
                    FullName = user.Description,
                    EMail = user.Email,
                    UserName = user.Alias
                },
                FeatureData = new FeatureData
                {
                    HasBackup = user.HasBackupEnabled,
                    HasCrypt = user.HasCryptEnabled,
                    HasDrive = user.IsWebDavFeatureEnabled,
                    HasKey = _userKeyManager.HasUserKey,
                },
                InitTrackingData = new InitTrackingData
                {
                    TrackingEnabled = user.SendUserStatistics == global::Common.Enumerations.EConsentState.Accepted,
                    UserTrackingId = _userTrackingId.Hashed(user)
                },
                MachineData = new MachineData
                {
                    WindowsVersion = _operationSystemService.GetOsVersion()
                }
            };
        }
        
        return loginInfo;
    }
}

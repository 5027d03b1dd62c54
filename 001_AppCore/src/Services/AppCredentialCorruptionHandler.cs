/*
 * Handles corrupted app credentials in three fixed steps: tell the UI, delete the stored user data
 * and credentials, then restart the app.
 */
using App.Core.App;

namespace App.Core.Services;

public class AppCredentialCorruptionHandler : IAppCredentialCorruptionHandler
{
    private readonly IAppCredentialCorruptionNotificator _appCredentialCorruptionNotificator;
    private readonly ICorruptDataDeleter _corruptDataDeleter;
    private readonly IAppHelperService _appHelperService;

    public AppCredentialCorruptionHandler(IAppCredentialCorruptionNotificator appCredentialCorruptionNotificator, ICorruptDataDeleter corruptDataDeleter, IAppHelperService appHelperService)
    {
        _appCredentialCorruptionNotificator = appCredentialCorruptionNotificator;
        _corruptDataDeleter = corruptDataDeleter;
        _appHelperService = appHelperService;
    }

    public void Handle()
    {
        _appCredentialCorruptionNotificator.Notify();

        // Deletion runs after the notice is sent and before the restart, so the app restarts
        // without the deleted user records and credentials.
        _corruptDataDeleter.Delete();

        _appHelperService.RestartApp();
    }
}

using Common.Services.AppService;
using Common.Services.WindowsIdentityService;

namespace Common.Services.ShortcutService.CloudStorage
{
    /// <summary>
    /// Sync root ids in the form Windows expects under SyncRootManager: provider!user SID!account,
    /// one for the sync folder and one for the team-folder root.
    /// </summary>
    public class ProviderPlaceholderService : IProviderPlaceholderService
    {
        private readonly IAppService _appService;
        private readonly IWindowsIdentityService _windowsIdentityService;

        public ProviderPlaceholderService(IAppService appService, IWindowsIdentityService windowsIdentityService)
        {
            _appService = appService;
            _windowsIdentityService = windowsIdentityService;
        }

        public string GetCloudStorageProviderPlaceholder() => Build(_appService.AppName);

        public string GetCloudStorageProviderTeamFolderRootPlaceholder() => Build(_appService.TeamFolderDisplayName);

        private string Build(string name) => $"{_appService.AppName}!{_windowsIdentityService.GetWindowsSid()}!{name}";
    }
}

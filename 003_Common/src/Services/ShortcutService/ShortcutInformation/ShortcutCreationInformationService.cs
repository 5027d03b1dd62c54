/*
 * Builds the entries the shortcut services create: one for the current user's alias folder and,
 * when that user has team folder sync on, one for the team-folder root. Names, CLSIDs and the icon
 * come from the app service. Target paths come from the cached current user, which each builder
 * reads anew.
 */
using System.Collections.Generic;
using Common.Services.AppService;
using Common.UserManagement;

namespace Common.Services.ShortcutService.ShortcutInformation
{
    /// <summary>
    /// The current user's alias folder, plus the team-folder root while team folder sync is on.
    /// Needs a current user.
    /// </summary>
    public class ShortcutCreationInformationService : IShortcutCreationInformationService
    {
        private readonly IAppService _appService;
        private readonly IUserCache _userCache;

        public ShortcutCreationInformationService(IAppService appService, IUserCache userCache)
        {
            _appService = appService;
            _userCache = userCache;
        }

        public List<ShortcutCreationInformation> GetShortcutCreationInformation()
        {
            // The alias entry is always first: with sync off the list holds just it, and with sync
            // on it holds two entries, alias then team root.
            var informations = new List<ShortcutCreationInformation> { GetShortcutCreationInformationForAliasFolder() };
            if (_userCache.GetCurrentUser().IsTeamFolderSyncEnabled)
            {
                informations.Add(GetShortcutCreationInformationForTeamFolderRoot());
            }
            return informations;
        }

        public ShortcutCreationInformation GetShortcutCreationInformationForAliasFolder() => new ShortcutCreationInformation
        {
            Clsid = _appService.GetCloudStorageProviderClsid(),
            DisplayName = _appService.AppName,
            LinkName = _appService.LinkName,
            TargetFolderPath = _userCache.GetCurrentUser().CurrentAliasFolderPath,
            IconPath = _appService.AppIconPath
        };

        /// <summary>
        /// Shares AppIconPath with the alias entry, so both shell entries show the same icon.
        /// </summary>
        public ShortcutCreationInformation GetShortcutCreationInformationForTeamFolderRoot() => new ShortcutCreationInformation
        {
            Clsid = _appService.GetCloudStorageProviderTeamFolderRootClsid(),
            DisplayName = _appService.TeamFolderDisplayName,
            LinkName = _appService.TeamFolderLinkName,
            TargetFolderPath = _userCache.GetCurrentUser().TeamFolderRootPath,
            IconPath = _appService.AppIconPath
        };
    }
}

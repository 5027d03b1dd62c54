using System.Collections.Generic;
using Common.Services.AppService;

namespace Common.Services.ShortcutService.ShortcutInformation
{
    /// <summary>
    /// The alias folder's entry and the team-folder root's entry, whether or not team folder sync is
    /// on, so both are removed. Needs no current user.
    /// </summary>
    public class TeamFolderRootShortcutDeletionInformationService : IShortcutDeletionInformationService
    {
        private readonly IAppService _appService;

        public TeamFolderRootShortcutDeletionInformationService(IAppService appService)
        {
            _appService = appService;
        }

        public List<ShortcutDeletionInformation> GetShortcutDeletionInformation() => new List<ShortcutDeletionInformation>
        {
            new ShortcutDeletionInformation { Clsid = _appService.GetCloudStorageProviderClsid(), LinkName = _appService.LinkName },
            new ShortcutDeletionInformation { Clsid = _appService.GetCloudStorageProviderTeamFolderRootClsid(), LinkName = _appService.TeamFolderLinkName }
        };
    }
}

/*
 * Fails when the candidate path and the current user's team folder root are nested in either
 * direction; a missing current user also fails.
 */
using Common.UserManagement;
using Core.Services;

namespace MultifolderFeature.Validation.ValidationRules;

public class NotRelatedToTeamfolderRule : IMultifolderValidationRule
{
    private readonly IUserCache _userCache;
    private readonly IPathComparisonService _pathComparisonService;

    public NotRelatedToTeamfolderRule(IUserCache userCache, IPathComparisonService pathComparisonService)
    {
        _userCache = userCache;
        _pathComparisonService = pathComparisonService;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        if (!_userCache.TryGetCurrentUser(out var user))
        {
            return new MultifolderValidationResult(false, MultifolderValidationError.GenericFailure);
        }

        var teamFolderRootPath = user.TeamFolderRootPath;

        // The two helpers call IsSubPath with opposite argument orders, so together they cover the
        // team folder inside the candidate and the candidate inside the team folder. For example,
        // with the team root "C:\Team", both "C:\Team\A" and "C:\" fail.
        return new MultifolderValidationResult(!IsChildOfTeamfolder(teamFolderRootPath, context.Path) && !TeamfolderIsChildOf(context.Path, teamFolderRootPath),
            MultifolderValidationError.GenericFailure);
    }

    private bool TeamfolderIsChildOf(string path, string teamFolderRootPath)
    {
        return _pathComparisonService.IsSubPath(path, teamFolderRootPath);
    }

    private bool IsChildOfTeamfolder(string teamFolderRootPath, string path)
    {
        return _pathComparisonService.IsSubPath(teamFolderRootPath, path);
    }
}

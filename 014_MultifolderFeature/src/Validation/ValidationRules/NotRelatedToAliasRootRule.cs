/*
 * Fails when the candidate path lies inside the current user's alias folder or contains it,
 * checking both directions with the path comparison service. Without a current user this rule
 * fails, while ConflictWithMultifolderCryptNameRule passes in that case.
 */
using Common.UserManagement;
using Core.Services;

namespace MultifolderFeature.Validation.ValidationRules;

public class NotRelatedToAliasRootRule : IMultifolderValidationRule
{
    private readonly IUserCache _userCache;
    private readonly IPathComparisonService _pathComparisonService;

    public NotRelatedToAliasRootRule(IUserCache userCache, IPathComparisonService pathComparisonService)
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

        var aliasRootPath = user.CurrentAliasFolderPath;

        return new MultifolderValidationResult(!IsChildOfAlias(context.Path, aliasRootPath) && !AliasIsChildOf(context.Path, aliasRootPath),
            MultifolderValidationError.GenericFailure);
    }

    /// <summary>
    /// The two helpers pass their arguments to IsSubPath in opposite orders, so together they cover
    /// both nesting directions; e.g. with alias root "C:\Alias", both "C:\Alias\A" and "C:\" fail.
    /// </summary>
    private bool AliasIsChildOf(string path, string aliasRootPathUri)
    {
        return _pathComparisonService.IsSubPath(path, aliasRootPathUri);
    }

    private bool IsChildOfAlias(string path, string aliasRootPathUri)
    {
        return _pathComparisonService.IsSubPath(aliasRootPathUri, path);
    }
}

/*
 * Keeps multifolders off operating system folders in two ways. A special folder that is on neither
 * list may not be chosen itself, matched as an exact path string. LocalApplicationData and Windows
 * may neither contain nor lie inside the chosen path. User folders on the whitelist, such as
 * Desktop or MyDocuments, are exempt from the exact-match check.
 */
using Common.Extensions;
using Core.Services;

namespace MultifolderFeature.Validation.ValidationRules;

public class NoSystemFolderRule : IMultifolderValidationRule
{
    private IPathComparisonService _pathComparisonService;

    private readonly Environment.SpecialFolder[] _whitelistedFolders;
    private readonly Environment.SpecialFolder[] _blacklistParentAndChildrenForbidden;

    public NoSystemFolderRule(IPathComparisonService pathComparisonService)
    {
        _pathComparisonService = pathComparisonService;
        _whitelistedFolders = new[]
        {
            Environment.SpecialFolder.Desktop,
            Environment.SpecialFolder.DesktopDirectory,
            Environment.SpecialFolder.Favorites,
            Environment.SpecialFolder.MyMusic,
            Environment.SpecialFolder.MyVideos,
            Environment.SpecialFolder.MyPictures,
            Environment.SpecialFolder.MyDocuments,
        };
        _blacklistParentAndChildrenForbidden = new[]
        {
            Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolder.Windows,
        };
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        // Both path lists are rebuilt on every call from Environment.GetFolderPath; special
        // folders with no location on this machine come back empty and are dropped.
        var forbiddenSystemFolderPaths = GetWindowsSystemFolderPathsWithoutWhitelisted();
        var windowsSystemPathBlacklisted = GetWindowSystemFolderBlacklisted();

        // Contains uses ordinal, case-sensitive equality, so only the folder itself in the same
        // spelling is rejected; e.g. "C:\Program Files" fails while "C:\Program Files\Tools"
        // passes this part.
        return new MultifolderValidationResult(
            !forbiddenSystemFolderPaths.Contains(context.Path) &&
            !windowsSystemPathBlacklisted.Any(path => _pathComparisonService.IsSubPath(path, context.Path) || _pathComparisonService.IsSubPath(context.Path, path)),
            MultifolderValidationError.GenericFailure);
    }

    private IEnumerable<string> GetWindowsSystemFolderPathsWithoutWhitelisted()
    {
        return Enum.GetValues<Environment.SpecialFolder>()
            .Except(_whitelistedFolders)
            .Except(_blacklistParentAndChildrenForbidden)
            .Select(Environment.GetFolderPath)
            .Where(path => !path.IsNullOrEmpty());
    }

    private IEnumerable<string> GetWindowSystemFolderBlacklisted()
    {
        return _blacklistParentAndChildrenForbidden.Select(Environment.GetFolderPath).Where(path => !path.IsNullOrEmpty());
    }
}

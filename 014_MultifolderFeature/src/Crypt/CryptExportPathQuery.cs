/*
 * Maps a source path inside a registered multifolder to the matching location under a target
 * directory. It finds the first multifolder root that contains the source, takes the source's path
 * relative to that root, and joins that relative part onto the target.
 */
using App.Core.Crypt;
using Core.Services;
using MultifolderFeature.Common.DB;

namespace MultifolderFeature.Crypt;

public class CryptExportPathQuery : ICryptExportPathQuery
{
    private readonly IPathComparisonService _pathComparisonService;
    private readonly IMultifolderRepository _multifolderRepository;
    private readonly ILocalCryptExportPath _localCryptExportPath;

    public CryptExportPathQuery(
        IPathComparisonService pathComparisonService,
        IMultifolderRepository multifolderRepository,
        ILocalCryptExportPath localCryptExportPath)
    {
        _pathComparisonService = pathComparisonService;
        _multifolderRepository = multifolderRepository;
        _localCryptExportPath = localCryptExportPath;
    }

    public string GetPath(string source, string target)
    {
        // Roots are tried in repository order, and the first root for which IsSubPath holds is
        // used.
        string multifolderRootPath = _multifolderRepository
            .MultifolderPaths()
            .FirstOrDefault(p => _pathComparisonService.IsSubPath(p, source));

        // A source under no multifolder yields an empty string, not null.
        if (string.IsNullOrEmpty(multifolderRootPath))
        {
            return string.Empty;
        }

        string relative = _localCryptExportPath
            .GetRelativePath(multifolderRootPath, source);

        // An empty relative part also yields an empty string instead of the bare target.
        if (string.IsNullOrEmpty(relative))
        {
            return string.Empty;
        }

        return _localCryptExportPath
            .Combine(target, relative);
    }
}

/*
 * Fails when the path lies under the system's public folder as reported by the environment
 * adapter, with the public folder passed as the parent argument of IsSubPath.
 */
using Common.Adapter;
using Common.Extensions;
using Core.Services;

namespace MultifolderFeature.Validation.ValidationRules;

public class NoPublicFoldersRule : IMultifolderValidationRule
{
    private readonly IPathComparisonService _pathComparisonService;
    private readonly IEnvironment _environmentAdapter;

    public NoPublicFoldersRule(IEnvironment environmentAdapter, IPathComparisonService pathComparisonService)
    {
        _environmentAdapter = environmentAdapter;
        _pathComparisonService = pathComparisonService;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(IsNotPublic(context.Path), MultifolderValidationError.GenericFailure);
    }

    private bool IsNotPublic(string path)
    {
        var publicFolderPath = _environmentAdapter.PublicFolderPath();

        // With no public folder on this machine there is nothing to be inside of, so the rule
        // passes.
        if (publicFolderPath.IsNullOrEmpty()) return true;

        return !_pathComparisonService.IsSubPath(publicFolderPath, path);
    }
}

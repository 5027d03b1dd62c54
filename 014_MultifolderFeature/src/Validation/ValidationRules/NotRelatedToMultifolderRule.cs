/*
 * Fails with FolderRelatedToMultifolder when the candidate is nested with any registered
 * multifolder root, in either direction.
 */
using Common.Extensions;
using MultifolderFeature.Common.DataAccess;
using Core.Services;

namespace MultifolderFeature.Validation.ValidationRules;

public class NotRelatedToMultifolderRule : IMultifolderValidationRule
{
    private readonly IMultifolderDataAccessFactory _multifolderDataAccessFactory;
    private readonly IPathComparisonService _pathComparisonService;

    public NotRelatedToMultifolderRule(IMultifolderDataAccessFactory multifolderDataAccessFactory, IPathComparisonService pathComparisonService)
    {
        _multifolderDataAccessFactory = multifolderDataAccessFactory;
        _pathComparisonService = pathComparisonService;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        var path = context.Path;
        // Each root yields a pair of IsSubPath results, one per direction, and the rule passes
        // only if every pair is false. With no roots, All returns true and the rule passes. For
        // example, the root "C:\Work" blocks both "C:\Work\Sub" and "C:\".
        var isSubPathCombinations = _multifolderDataAccessFactory.MultifolderRootPaths().Execute()
            .Select(multifolderPath => (_pathComparisonService.IsSubPath(multifolderPath, path), _pathComparisonService.IsSubPath(path, multifolderPath)));

        return new MultifolderValidationResult(isSubPathCombinations.All(t => !t.Item1 && !t.Item2), MultifolderValidationError.FolderRelatedToMultifolder);
    }
}

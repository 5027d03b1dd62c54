/*
 * Fails with ExistingName when another registered multifolder root, at a different path, has the
 * same folder name as the candidate. The name comparison is ordinal and case-sensitive, while the
 * path comparison ignores case, so re-checking an existing root against itself passes. For
 * example, "D:\Work" fails against a root "C:\Work".
 */
using Common.Adapter;
using MultifolderFeature.Common.DataAccess;

namespace MultifolderFeature.Validation.ValidationRules;

public class NotExistingNameRule : IMultifolderValidationRule
{
    private readonly IDirectoryInfoFactory _directoryInfoFactory;
    private readonly IMultifolderDataAccessFactory _multifolderDataAccessFactory;

    public NotExistingNameRule(IDirectoryInfoFactory directoryInfoFactory, IMultifolderDataAccessFactory multifolderDataAccessFactory)
    {
        _directoryInfoFactory = directoryInfoFactory;
        _multifolderDataAccessFactory = multifolderDataAccessFactory;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        var folderName = context.DirectoryInfo.Name;
        var path = context.Path;
        return new MultifolderValidationResult(!_multifolderDataAccessFactory.MultifolderRootPaths().Execute()
            .Any(mfPath => folderName.Equals(_directoryInfoFactory.NewDirectoryInfo(mfPath).Name) && !path.Equals(mfPath, StringComparison.OrdinalIgnoreCase)), MultifolderValidationError.ExistingName);
    }
}

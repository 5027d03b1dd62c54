/*
 * Fails when the folder itself is a symbolic link, using the IsSymlink extension on the shared
 * DirectoryInfo.
 */
using Core.Extensions;

namespace MultifolderFeature.Validation.ValidationRules;

public class NoSymlinkRule : IMultifolderValidationRule
{
    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(!context.DirectoryInfo.IsSymlink(), MultifolderValidationError.GenericFailure);
    }
}

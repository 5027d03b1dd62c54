/*
 * Fails when the precomputed file system analysis marks the path as a file system link.
 */
namespace MultifolderFeature.Validation.ValidationRules;

public class NoFileSystemLinkRule : IMultifolderValidationRule
{
    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(!context.FileSystemEntryAnalysis.IsFileSystemLink, MultifolderValidationError.GenericFailure);
    }
}

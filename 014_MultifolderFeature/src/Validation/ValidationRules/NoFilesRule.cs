/*
 * Fails when the shared file system analysis reports that the path is a file rather than a folder.
 */
namespace MultifolderFeature.Validation.ValidationRules;

public class NoFilesRule : IMultifolderValidationRule
{
    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(!context.FileSystemEntryAnalysis.IsFile, MultifolderValidationError.GenericFailure);
    }
}

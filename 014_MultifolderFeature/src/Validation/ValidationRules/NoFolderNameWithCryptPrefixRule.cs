/*
 * Fails when the folder's own name starts with a fixed prefix; the check is case-sensitive and
 * ignores parent folders.
 */
namespace MultifolderFeature.Validation.ValidationRules;

public class NoFolderNameWithCryptPrefixRule : IMultifolderValidationRule
{
    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(!context.DirectoryInfo.Name.StartsWith("D_HDTLRN_"), MultifolderValidationError.GenericFailure);
    }
}

namespace MultifolderFeature.Validation.ValidationRules;

/// <summary>
/// Rejects a folder named ".fenbenix" in any letter case.
/// </summary>
public class NoFenbeNixNameRule : IMultifolderValidationRule
{
    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(!context.DirectoryInfo.Name.Equals(".fenbenix", StringComparison.OrdinalIgnoreCase), MultifolderValidationError.GenericFailure);
    }
}

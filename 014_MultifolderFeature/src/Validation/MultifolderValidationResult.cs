namespace MultifolderFeature.Validation;

/// <summary>
/// Describes the result of the validation of a folder.
/// </summary>
/// <param name="IsValid">Determines whether the folder is valid, or not.</param>
/// <param name="Error">The error that applies to this result</param>
public readonly record struct MultifolderValidationResult(bool IsValid, MultifolderValidationError Error = MultifolderValidationError.GenericFailure)
{
    /// <inheritdoc/>
    public static implicit operator bool(MultifolderValidationResult result)
    {
        // Only IsValid decides the conversion and Error is ignored. Because Error defaults to
        // GenericFailure, results from Succeed() carry it too, so check IsValid before reading
        // Error.
        return result.IsValid;
    }

    /// <summary>
    /// Returns the value this result represents.
    /// </summary>
    public readonly bool ToBoolean() => IsValid;

    /// <summary>
    /// Create a <see cref="MultifolderValidationResult"/> that is valid.
    /// </summary>
    public static MultifolderValidationResult Succeed() => new(true);

    /// <summary>
    /// Create a <see cref="MultifolderValidationResult"/> that is not valid.
    /// </summary>
    public static MultifolderValidationResult Fail() => new(false);
}

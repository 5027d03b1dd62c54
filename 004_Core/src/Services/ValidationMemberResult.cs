using Common.Enumerations;

namespace Core.Services;

/// <summary>
/// Outcome of the validation rules for one member: valid when no rule added an error.
/// </summary>
public class ValidationMemberResult
{
    public List<OperationExecutionError> ValidationErrors { get; } = new();

    public bool IsValid => ValidationErrors.Count == 0;

    /// <summary>
    /// Whether the member's errors are listed to the user; a rule may hide an expected failure.
    /// </summary>
    public bool ShouldShowInErrorList { get; set; } = true;

    public void AddValidationError(OperationExecutionError error) => ValidationErrors.Add(error);
}

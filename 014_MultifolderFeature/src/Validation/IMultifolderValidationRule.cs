/*
 * Single validation check run against a context, marked NoIocRegistrationRequired.
 */
using Common.Infrastructure;

namespace MultifolderFeature.Validation;

[NoIocRegistrationRequired]
public interface IMultifolderValidationRule
{
    MultifolderValidationResult Validate(ValidationContext context);
}

/*
 * Runs one validation and returns its ValidationMemberResult.
 */
using Common.Infrastructure;

namespace Core.Services
{
    [NoIocRegistrationRequired]
    public interface IValidationRule
    {
        ValidationMemberResult Validate();
    }
}

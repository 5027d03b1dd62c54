/*
 * One check of a crypt folder name, with the error type it reports.
 */
using Common.Infrastructure;

namespace App.Core.Crypt
{
    [NoIocRegistrationRequired]
    public interface IContainerNameValidationRule
    {
        Task<bool> IsValid();
        string GetErrorType();
    }
}

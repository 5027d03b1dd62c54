/*
 * ValidateEmails returns EmailValidationResult, a different type from the EmailValidationError
 * enum below; None is that enum's default.
 */
namespace App.Core.Services
{
    public interface IEmailValidationService
    {
        EmailValidationResult ValidateEmails(string emailAdresses);
    }

    public enum EmailValidationError
    {
        None,
        InputIsEmpty,
        InvalidLength,
        InvalidFormat
    }
}

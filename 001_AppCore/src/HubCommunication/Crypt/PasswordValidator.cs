/*
 * Checks a password and its repeat, and returns the error names found, with an empty list meaning
 * the pair is acceptable.
 */
using System.Collections.Generic;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Crypt;

public class PasswordValidator : IPasswordValidation
{
    public List<string> GetErrors(string password, string passwordRepeat)
    {
        var errors = new List<string>();

        // Both checks run, so both errors can appear. For example, "" and "x" give
        // PasswordDoesNotMatch and PasswordEmpty, while " " and " " give only PasswordEmpty. The
        // password must not be null, since Equals is called on it.
        if (!password.Equals(passwordRepeat))
        {
            errors.Add(ErrorType.PasswordDoesNotMatch.ToString());
        }

        if (string.IsNullOrWhiteSpace(password))
        {
            errors.Add(ErrorType.PasswordEmpty.ToString());
        }

        return errors;
    }
}

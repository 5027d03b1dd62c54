/*
 * Checks a password against its repeat and returns a list of error strings.
 */
namespace App.Core.HubCommunication.Crypt
{
    public interface IPasswordValidation
    {
        List<string> GetErrors(string password, string passwordRepeat);
    }
}

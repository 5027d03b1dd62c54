/*
 * Formats a string with any number of object parameters through a params array.
 */
namespace App.Core.Services
{
    public interface ILocalizedMessageService
    {
        string StringFormatSafely(string stringBeingFormatted, params object[] parameters);
    }
}

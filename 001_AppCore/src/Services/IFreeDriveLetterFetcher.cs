/*
 * Returns a list of char values with no input.
 */
namespace App.Core.Services
{
    public interface IFreeDriveLetterFetcher
    {
        List<char> GetFreeDriveLetters();
    }
}

/*
 * Contract that derives a container key name from an account string.
 */
namespace Crypt
{
    public interface IContainerKeyNameGenerator
    {
        string GetContainerKeyName(string account);
    }
}

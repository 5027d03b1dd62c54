/*
 * Contract that supplies a random directory name through GetRandomDirectoryName.
 */
namespace Crypt
{
    public interface IContainerNameGenerator
    {
        string GetRandomDirectoryName();
    }
}

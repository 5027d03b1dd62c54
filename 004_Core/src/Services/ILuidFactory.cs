/*
 * Derives a luid from a path, with a Safe variant next to the plain one.
 */
namespace Core.Services
{
    public interface ILuidFactory
    {
        string GetLuidByPath(string path);

        string SafeGetLuidByPath(string path);
    }
}

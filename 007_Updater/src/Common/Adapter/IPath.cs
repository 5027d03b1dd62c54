/*
 * Wraps path helpers: combining parts, getting the directory, the name without extension and the
 * extension, and producing random file names.
 */
namespace Updater.Common.Adapter
{
    public interface IPath
    {
        string Combine(params string[] paths);
        string GetDirectoryName(string path);
        string GetRandomFileName();
        string GetFileNameWithoutExtension(string path);
        string GetExtension(string path);
    }
}

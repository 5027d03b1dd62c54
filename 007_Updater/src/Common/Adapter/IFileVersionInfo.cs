/*
 * Exposes only the FileVersion string from a file's version information.
 */
namespace Updater.Common.Adapter
{
    public interface IFileVersionInfo
    {
        string FileVersion { get; }
    }
}

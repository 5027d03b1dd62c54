/*
 * Reads the version information of the named file and returns it wrapped.
 */
namespace Updater.Common.Adapter
{
    public interface IFileVersionInfoFactory
    {
        IFileVersionInfo GetVersionInfo(string fileName);
    }
}

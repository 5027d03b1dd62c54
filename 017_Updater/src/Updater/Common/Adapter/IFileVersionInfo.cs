/*
 * Declares a read-only file version string, exposed as a property.
 */
namespace Updater.Common.Adapter
{
  public interface IFileVersionInfo
  {
    string FileVersion { get; }
  }
}

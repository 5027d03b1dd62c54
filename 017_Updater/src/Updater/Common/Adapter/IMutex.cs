/*
 * Declares creating a named mutex, which may be initially owned, and closing it.
 */
namespace Updater.Common.Adapter
{
  public interface IMutex
  {
    IMutex Create(bool initiallyOwned, string name);

    void Close();
  }
}

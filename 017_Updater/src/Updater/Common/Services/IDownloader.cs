/*
 * Declares downloading the update config, and downloading an update from an address, which returns
 * a string result.
 */
using Updater.Common.Models;

namespace Updater.Common.Services
{
  public interface IDownloader
  {
    UpdateConfig DownloadUpdateConfig();
    string DownloadUpdate(string downloadAddress);
  }
}

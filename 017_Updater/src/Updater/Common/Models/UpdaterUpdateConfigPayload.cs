/*
 * Plain data holder for a download URI, hash and version, all kept as unvalidated strings.
 */
namespace Updater.Common.Models
{
  public class UpdaterUpdateConfigPayload
  {
    public string DownloadUri { get; set; }

    public string Hash { get; set; }
    public string Version { get; set; }
  }
}

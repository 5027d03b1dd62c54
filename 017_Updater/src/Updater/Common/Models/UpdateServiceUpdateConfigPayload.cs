/*
 * Plain data holder that pairs a version string with a hash string, with no parsing or validation.
 */
namespace Updater.Common.Models
{
  public class UpdateServiceUpdateConfigPayload
  {
    public string Hash { get; set; }
    public string Version { get; set; }
  }
}

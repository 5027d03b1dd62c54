/*
 * Plain data holder for the client update entry: version, hash and last mandatory update kept as
 * text, plus mandatory and pre-notification flags, with no validation.
 */
namespace Updater.Common.Models
{
  public class UpdateConfigPayload
  {
    public string Version { get; set; }

    public string Hash { get; set; }
    public string LastMandatoryUpdate { get; set; }
    public bool Mandatory { get; set; }
    public bool HasUpdatePrenotification { get; set; }
  }
}

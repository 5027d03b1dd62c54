namespace Updater.Common.Models
{
  /// <summary>
  /// Serialized to JSON at PostUpdateConfigPath.
  /// </summary>
  public class PostUpdateConfigModel
  {
    // true if the PreNotification should be displayed after an update to an old version
    public bool DisplayUpdatePreNotification { get; set; }
  }
}

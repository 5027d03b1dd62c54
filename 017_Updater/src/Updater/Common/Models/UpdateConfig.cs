namespace Updater.Common.Models
{
  /// <summary>
  /// Root of the update manifest, deserialized from updateConfig.xml. Each payload is null if its
  /// element is absent.
  /// </summary>
  public class UpdateConfig
  {
    /// <summary>
    /// min required OS version (e.g. <c>6.3.<em>9500</em></c> would block gt Windows 8 to get updates and force Windows 8.1)
    /// version scheme: <see href="https://techcommunity.microsoft.com/t5/Ask-The-Performance-Team/Windows-versions-reference/ba-p/372723"/>
    /// </summary>
    public string MinimumSystemVersion { get; set; }

    /// <summary>
    /// setting this flag to <c>true</c> forces the updater actually to check the <see cref="MinimumSystemVersion"/>
    /// </summary>
    public bool MinimumSystemVersionRequired { get; set; }

    /// <summary>
    /// Payload for the client itself.
    /// </summary>
    public UpdateConfigPayload UpdateConfigPayload { get; set; }
    public UpdaterUpdateConfigPayload UpdaterUpdateConfigPayload { get; set; }
    /// <summary>
    /// Same type as MaintenanceServiceUpdateConfigPayload but a separate element in the manifest.
    /// </summary>
    public UpdateServiceUpdateConfigPayload UpdateServiceUpdateConfigPayload { get; set; }

    /// <summary>
    /// Payload for Update of the Maintenance Service
    /// </summary>
    public UpdateServiceUpdateConfigPayload MaintenanceServiceUpdateConfigPayload { get; set; }
  }
}

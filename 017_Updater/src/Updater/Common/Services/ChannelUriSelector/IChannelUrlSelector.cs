/*
 * Declares resolving the update config, setup, updater, maintenance service and pre-notification
 * URLs for the currently selected channel.
 */
namespace Updater.Common.Services.ChannelUriSelector
{
  public interface IChannelUrlSelector
  {
    string GetUpdateConfigUrlForCurrentChannel();
    string GetSetupUrlForCurrentChannel();
    string GetUpdaterUrlForCurrentChannel();
    string GetMaintenanceServiceUrlForCurrentChannel();
    string GetPreNotificationUrlForCurrentChannel();
  }
}

/*
 * Declares killing and starting the client process, and locating the client, updater and
 * maintenance service executable paths.
 */
namespace Updater.Common.Services
{
  public interface IClientService
  {
    void KillClient();
    void StartClient(string path);
    string GetCurrentClientPath();
    string GetCurrentUpdaterPath();
    string GetCurrentMaintenanceServicePath();
    string GetLegacyMaintenanceServicePath();
  }
}

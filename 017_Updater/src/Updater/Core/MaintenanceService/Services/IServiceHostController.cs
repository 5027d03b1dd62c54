/*
 * Declares the service host lifecycle calls Initialize, Open and Close, all without arguments.
 */
namespace Updater.Core.MaintenanceService.Services
{
  public interface IServiceHostController
  {
    void Initialize();
    void Open();
    void Close();
  }
}

/*
 * Declares a WCF service contract that requires sessions and has a callback contract. Through it,
 * clients request setup runs, updater self-updates and maintenance service self-updates.
 */
using System.ServiceModel;

namespace Updater.Common.Services
{
  [ServiceContract(CallbackContract = typeof(IUpdaterCallback), SessionMode = SessionMode.Required)]
  public interface IUpdateServiceExecuter
  {
    [OperationContract]
    void Run(string setupPath);

    [OperationContract]
    void RunSelfUpdate(string updaterPath, string newUpdaterPath);

    [OperationContract]
    void RunMaintenanceServiceSelfUpdate(string maintenanceServiceFile);
  }
}

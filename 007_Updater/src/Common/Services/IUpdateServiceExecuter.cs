/*
 * Defines a WCF duplex contract. The updater asks the service to run a setup, to self-update the
 * updater, or to update the maintenance service. The service reports outcomes as UpdaterStatusCode
 * values through IUpdaterCallback.
 */
using System.ServiceModel;

namespace Updater.Common.Services
{
    /// <summary>
    /// SessionMode.Required demands a session-capable binding, which also carries the callback
    /// contract back to the calling client.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required,
        CallbackContract = typeof(IUpdaterCallback))]
    public interface IUpdateServiceExecuter
    {
        [OperationContract]
        void Run(string setupPath);

        [OperationContract]
        void RunSelfUpdate(string updaterPath, string newUpdaterPath);

        [OperationContract]
        void RunMaintenanceServiceSelfUpdate(string maintenanceServiceFile);
    }

    [ServiceContract]
    public interface IUpdaterCallback
    {
        /// <summary>
        /// One-way callbacks return to the service without waiting for the updater to finish
        /// handling them.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AppUpdateCallback(UpdaterStatusCode statusCode);

        [OperationContract(IsOneWay = true)]
        void UpdaterUpdateCallback(UpdaterStatusCode statusCode);

        [OperationContract(IsOneWay = true)]
        void MaintenanceServiceServiceUpdateCallback(UpdaterStatusCode statusCode);
    }
}

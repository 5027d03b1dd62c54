/*
 * Defines the status codes that update runs report, and the one-way WCF callback contract that
 * sends these codes back to clients.
 */
using System.ServiceModel;

namespace Updater.Common.Services
{
  /// <summary>
  /// Success is the only success value; members have no explicit numbers, so reordering them
  /// changes their underlying values.
  /// </summary>
  public enum UpdaterStatusCode
  {
    InvalidHash,
    InvalidSignature,
    InvalidUpdateConfig,
    SetupError,
    SetupTimeout,
    Success,
    UpdateConfigDownloadError,
    MaintenanceServiceDownloadError,
    SelfUpdateDownloadError,
    SetupDownloadError,
    MaintenanceServiceUpdateError,
  }

  [ServiceContract]
  public interface IUpdaterCallback
  {
    /// <summary>
    /// These one-way operations expect no reply message, so the sender does not wait for the client
    /// to respond.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void AppUpdateCallback(UpdaterStatusCode statusCode);
    [OperationContract(IsOneWay = true)]
    void UpdaterUpdateCallback(UpdaterStatusCode statusCode);
    [OperationContract(IsOneWay = true)]
    void MaintenanceServiceServiceUpdateCallback(UpdaterStatusCode statusCode);
  }
}

/*
 * Receives the result status from the maintenance service for the three kinds of update, logs it,
 * and routes it to the LifeCycleController. Success on an application update restarts the client
 * and exits with 0. Success on an updater self update restarts the updater. Every other status
 * ends through the matching error exit.
 */
using Updater.Common.Logging;
using Updater.Common.Services;

namespace Updater.App.Services
{
    public class UpdaterCallback : IUpdaterCallback
    {
        private readonly IClientService _clientService;
        private readonly ILifeCycleController _lifeCycleController;
        private readonly ILogger _logger;

        public UpdaterCallback(IClientService clientService, ILifeCycleController lifeCycleController, ILogger logger)
        {
            _clientService = clientService;
            _lifeCycleController = lifeCycleController;
            _logger = logger;
        }

         public void AppUpdateCallback(UpdaterStatusCode statusCode)
        {
            LogResults(statusCode);

            if (statusCode == UpdaterStatusCode.Success)
            {
                // Starts the client from its current path before the updater exits, so the client
                // runs again after a successful update.
                _clientService.StartClient(_clientService.GetCurrentClientPath());
                _lifeCycleController.ExitWithSuccess();
                return;
            }

            _lifeCycleController.ExitDueToErrorInMaintenanceService(statusCode);
        }

        public void UpdaterUpdateCallback(UpdaterStatusCode statusCode)
        {
            LogResults(statusCode);

            if (statusCode == UpdaterStatusCode.Success)
            {
                // Success here means the updater itself was replaced, so a new updater process
                // takes over the remaining steps.
                _lifeCycleController.RestartUpdater();
                return;
            }

            _lifeCycleController.ExitDueToErrorInMaintenanceServiceDuringSelfUpdate(statusCode);
        }

        /// <summary>
        /// Every status, Success included, is routed to the self-update error exit; this callback
        /// does not resume the update flow itself.
        /// </summary>
        public void MaintenanceServiceServiceUpdateCallback(UpdaterStatusCode statusCode)
        {
            LogResults(statusCode);
            _lifeCycleController.ExitDueToErrorInMaintenanceServiceDuringSelfUpdate(statusCode);
        }

        private void LogResults(UpdaterStatusCode statusCode)
        {
            // Statuses that have no case here, such as MaintenanceServiceUpdateError, produce no
            // log line. Only Success is logged at Info level.
            switch (statusCode)
            {
                case UpdaterStatusCode.InvalidSignature:
                    {
                        _logger.Error("file singature is invalid");
                        break;
                    }
                case UpdaterStatusCode.InvalidUpdateConfig:
                    {
                        _logger.Error("update config is invalid");
                        break;
                    }
                case UpdaterStatusCode.InvalidHash:
                    {
                        _logger.Error("Hash of file was invalid");
                        break;
                    }
                case UpdaterStatusCode.SetupError:
                    {
                        _logger.Error("Error during executing in Maintenance-Service");
                        break;
                    }
                case UpdaterStatusCode.SetupTimeout:
                    {
                        _logger.Error("Maintenance-Service timed out");
                        break;
                    }
                case UpdaterStatusCode.Success:
                    {
                        _logger.Info("Maintenance-Service was successfully executed");
                        break;
                    }
                case UpdaterStatusCode.UpdateConfigDownloadError:
                    {
                        _logger.Error("Error when downloading Update-Config");
                        break;
                    }
                case UpdaterStatusCode.MaintenanceServiceDownloadError:
                    {
                        _logger.Error("Error when downloading Maintenance-Service");
                        break;
                    }
                case UpdaterStatusCode.SelfUpdateDownloadError:
                    {
                        _logger.Error("Error when downloading Update.exe");
                        break;
                    }
                case UpdaterStatusCode.SetupDownloadError:
                    {
                        _logger.Error("Error when downloading Setup.exe");
                        break;
                    }
            }
        }
    }
}

/*
 * Runs the whole update decision flow. It guards against a second instance and loads and validates
 * configs. It then updates the maintenance service and the updater itself when needed, and finally
 * installs the application update silently or after the user accepts the prenotification. Each
 * outcome ends through an ILifeCycleController exit method. The update executers are not expected
 * to return, because they throw if the service call does. ContinueAfterMaintenanceServiceUpdate is
 * registered with the life cycle controller, so the flow can also resume there after a maintenance
 * service update.
 */
using Updater.App.Exceptions;
using Updater.Common.Services;
using Updater.Common.Logging;

namespace Updater.App.Services
{
    public class UpdateController : IUpdateController
    {
        private readonly IClientService _clientService;
        private readonly IConfigService _configService;
        private readonly ILifeCycleController _lifeCycleController;
        private readonly ILogger _logger;
        private readonly IPostUpdateConfigHandler _postUpdateConfigHandler;
        private readonly IPrenotificationController _prenotificationController;
        private readonly ISelfUpdater _selfUpdater;
        private readonly IUpdater _updater;
        private readonly IMaintenanceServiceSelfUpdater _maintenanceServiceSelfUpdater;

        public UpdateController(IClientService clientService,
                                IConfigService configService,
                                ILifeCycleController lifeCycleController,
                                ILogger logger,
                                IPostUpdateConfigHandler postUpdateConfigHandler,
                                IPrenotificationController prenotificationController,
                                ISelfUpdater selfUpdater,
                                IUpdater updater,
                                IMaintenanceServiceSelfUpdater maintenanceServiceSelfUpdater)
        {
            _clientService = clientService;
            _configService = configService;
            _lifeCycleController = lifeCycleController;
            _logger = logger;
            _postUpdateConfigHandler = postUpdateConfigHandler;
            _prenotificationController = prenotificationController;
            _selfUpdater = selfUpdater;
            _updater = updater;
            _maintenanceServiceSelfUpdater = maintenanceServiceSelfUpdater;

            // Registered in the constructor so that
            // LifeCycleController.WaitForMaintenanceServiceAndContinueUpdate can call back into
            // this flow.
            _lifeCycleController.ContinueAfterMaintenanceServiceUpdateAction = ContinueAfterMaintenanceServiceUpdate;
        }

        public void Execute()
        {
            _logger.Info("********************** UPDATER STARTED **********************");

            // The mutex check comes before any config loading, so a second instance exits with
            // code 10 without downloading anything.
            if (_lifeCycleController.ProcessAlreadyRunning())
            {
                _logger.Info("UpdateController-Execute: Update process is already running.");
                _lifeCycleController.ExitDueToUpdaterIsAlreadyRunning();
                return;
            }
            try
            {
                _logger.Info("UpdateController-Execute: Loading configs");
                _configService.LoadConfigs();
                _logger.Info("UpdateController-Execute: Configs loaded");
            }
            catch (InvalidConfigurationException x)
            {
                // Only these two exception types are mapped to exits here; any other exception
                // from LoadConfigs propagates out of Execute.
                _logger.Error("UpdateController-Execute: Configs are invalid", x);
                _lifeCycleController.ExitDueToValidationError();
                return;
            }
            catch (DownloadException x)
            {
                _logger.Error("UpdateController-Execute: Failed to download configs", x);
                _lifeCycleController.ExitDueToDownloadError();
                return;
            }
            // Checked only after the configs loaded, because the minimum version comes from them;
            // an unsupported system exits with code 9.
            if (!_configService.IsSystemVersionSupported())
            {
                _logger.Error("UpdateController-Execute: System Version is no longer supported");
                _lifeCycleController.ExitDueToSystemVersionNoLongerSupported();
                return;
            }

            _logger.Info("UpdateController-Execute: Check if we need a Maintenance Service self update");
            if (_configService.MaintenanceServiceSelfUpdateAvailable())
            {
                _logger.Info("UpdateController-Execute: Maintenance Service self update available");
                _maintenanceServiceSelfUpdater.Execute();
            }
            else
            {
                _logger.Info("UpdateController-Execute: No Maintenance Service self update available");
            }

            // Reached when no maintenance service update was needed, or if its Execute returned.
            ContinueAfterMaintenanceServiceUpdate();
        }

        public void ContinueAfterMaintenanceServiceUpdate()
        {
            _logger.Info("UpdateController-Execute: Check if we need a self update");
            if (_configService.SelfUpdateAvailable())
            {
                _logger.Info("UpdateController-Execute: Self update available");
                // A successful self update restarts the updater via UpdaterCallback and
                // LifeCycleController.RestartUpdater, so the code below runs again in the new
                // process.
                _selfUpdater.Execute();
            }
            else
            {
                _logger.Info("UpdateController-Execute: No self update available");
            }

            _logger.Info("UpdateController-Execute: Check if update is available");
            if (!_configService.UpdateAvailable())
            {
                _logger.Info("UpdateController-Execute: No update available");
                _lifeCycleController.ExitDueToNoUpdate();
                return;
            }

            // With no prenotification the update runs without asking. Updater.Execute throws if
            // the service call returns, so the dialog code below is not reached on this path.
            if (!_configService.UpdateConfigPayload.HasUpdatePrenotification)
            {
                _logger.Info("UpdateController-Execute: Silent update");
                _updater.Execute();
            }

            var updatePrenotificationModel = _prenotificationController.UserAcceptsUpdate(_configService.UpdateConfigPayload, _configService.AppConfig);
            if (updatePrenotificationModel.UserHasAccepted)
            {
                _logger.Info("UpdateController-Execute: User accepted update");

                // Saves the flag only when the user flipped the silent updates option in the
                // dialog; otherwise the post-update config file is left as it is.
                if (_postUpdateConfigHandler.UserChangedSilentUpdatesOption(_configService.AppConfig, updatePrenotificationModel))
                {
                    _logger.Info("UpdateController-Execute: Save changed DisplayUpdatePreNotification flag");
                    _postUpdateConfigHandler.SaveDisplayUpdatePreNotification(updatePrenotificationModel);
                    _logger.Info("UpdateController-Execute: Saved changed DisplayUpdatePreNotification flag in postConfig file");
                }

                _updater.Execute();
            }

            // Reached only when the user did not accept, because Updater.Execute on the accept
            // path throws if it returns.
            _logger.Info("UpdateController-Execute: User rejected update");

            // Rejecting a mandatory update kills the client and exits with code 3. Rejecting an
            // optional one exits with 0 and leaves the client running.
            if (_configService.UpdateConfigPayload.Mandatory)
            {
                _logger.Info("UpdateController-Execute: Update is mandatory and was not installed -> kill client");
                _clientService.KillClient();
                _lifeCycleController.ExitDueToUserRejectionOfMandatoryUpdate();
                return;
            }
            _lifeCycleController.ExitDueToUserRejectionOfUpdate();
        }
    }
}

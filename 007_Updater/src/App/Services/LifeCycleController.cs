/*
 * Ends the updater process with a numeric exit code chosen for each outcome, and restarts the
 * updater after a self update. Before exiting on some errors it shows the mandatory-update failure
 * message and kills the client. All exit paths run through ExitUpdater, which releases the
 * single-instance mutex that ProcessAlreadyRunning acquires. After a maintenance service update it
 * waits for the service, checks the installed version against the update config, and then calls
 * the ContinueAfterMaintenanceServiceUpdateAction callback. That callback must be set first, and
 * UpdateController sets it in its constructor.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using Updater.App.Adapter;
using Updater.App.ErrorMessages;
using Updater.App.Factories;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Services;

namespace Updater.App.Services
{
    public class LifeCycleController : ILifeCycleController
    {
        /// <summary>
        /// Fixed 30 second pause before the maintenance service status is checked.
        /// </summary>
        private const Int32 ServiceShutdownByBatchFileTimeInMillis = 30000;
        /// <summary>
        /// Upper bound of two minutes for the wait on the Running status, on top of the fixed 30
        /// second pause.
        /// </summary>
        private static readonly TimeSpan WaitForMaintenanceServiceToBeRunningTimeSpan = new TimeSpan(0, 2, 0);
        private readonly IAssemblyFactory _assembly;
        private readonly IErrorMessages _errorMessages;
        private readonly IClientService _clientService;
        private readonly IConfigService _configService;
        private readonly IEnvironment _environment;
        private readonly ILogger _logger;
        private readonly IMutex _mutex;
        private readonly IProcessFactory _process;
        private readonly IServiceControllerFactory _serviceControllerFactory;
        private readonly IThread _thread;
        private readonly IUpdaterSettings _updaterSettings;
        private readonly IVersionHandler _versionHandler;

        /// <summary>
        /// Write-only hook that WaitForMaintenanceServiceAndContinueUpdate invokes at its end; if
        /// it was never assigned, that call throws NullReferenceException.
        /// </summary>
        public Action ContinueAfterMaintenanceServiceUpdateAction { private get; set; }

        public LifeCycleController(IAssemblyFactory assembly,
                                   IErrorMessages errorMessages,
                                   IClientService clientService,
                                   IConfigService configService,
                                   IEnvironment environment,
                                   ILogger logger,
                                   IMutex mutex,
                                   IProcessFactory process,
                                   IServiceControllerFactory serviceControllerFactory,
                                   IThread thread,
                                   IUpdaterSettings updaterSettings,
                                   IVersionHandler versionHandler)
        {
            _assembly = assembly;
            _errorMessages = errorMessages;
            _clientService = clientService;
            _configService = configService;
            _environment = environment;
            _logger = logger;
            _mutex = mutex;
            _process = process;
            _serviceControllerFactory = serviceControllerFactory;
            _thread = thread;
            _updaterSettings = updaterSettings;
            _versionHandler = versionHandler;
        }

        /// <summary>
        /// Closes the mutex before exiting so that a later updater instance can take it again in
        /// ProcessAlreadyRunning.
        /// </summary>
        private void ExitUpdater(Int32 exitCode)
        {
            _logger.Info("LifeCycleController - ExitUpdater: close mutex");
            _mutex.Close();
            _environment.Exit(exitCode);
        }

        public void RestartUpdater()
        {
            var executablePath = _assembly.GetExecutingAssembly().Location;
            // Skip(1) drops the first element, which for Environment.GetCommandLineArgs is the
            // program itself, so only the real arguments are passed on, joined by single spaces.
            var commandLineArgs = String.Join(" ", _environment.GetCommandLineArgs().Skip(1));
            _logger.Info("LifeCycleController - RestartUpdater: start " + executablePath + " with " + commandLineArgs);
            // Starts the new process first and then exits this one, so the two instances overlap
            // for a moment; the mutex is released in ExitUpdater.
            _process.Start(executablePath, commandLineArgs);
            ExitWithSuccess();
        }

        public Boolean ProcessAlreadyRunning()
        {
            // Creates the named mutex as its initial owner and treats a null result from the
            // adapter as the name already being held by another running updater.
            return _mutex.Create(true, _updaterSettings.UpdaterMutexName) == null;
        }

        public void WaitForMaintenanceServiceAndContinueUpdate()
        {
            _logger.Info($"LifeCycleController - WaitForMaintenanceServiceAndContinueUpdate: sleep {ServiceShutdownByBatchFileTimeInMillis} ms " +
                          "in order to wait for maintenance service to be stopped");
            // Blocks the calling thread for the full 30 seconds every time, whatever the service
            // status is.
            _thread.Sleep(ServiceShutdownByBatchFileTimeInMillis);

            var maintenanceService = _serviceControllerFactory.New(_updaterSettings.MaintenanceServiceName);
            // The extra wait happens only when the service is not already Running after the pause.
            if (maintenanceService.Status != ServiceControllerStatus.Running)
            {
                _logger.Info("LifeCycleController - WaitForMaintenanceServiceAndContinueUpdate: " +
                                "maintenance service is not yet running, wait for it");
                maintenanceService.WaitForStatus(ServiceControllerStatus.Running, WaitForMaintenanceServiceToBeRunningTimeSpan);
            }
            // The expected version is the string from the maintenance service update payload; it
            // is compared as text with the ToString of the installed version, so "1.2" and "1.2.0"
            // would count as different.
            var expectedMaintenanceServiceVersion = _configService.UpdateServiceUpdateConfigPayload.Version;
            var foundActualMaintenanceSeviceVersion = _versionHandler.GetCurrentMaintenanceServiceVersion().ToString();
            if (!expectedMaintenanceServiceVersion.Equals(foundActualMaintenanceSeviceVersion))
            {
                _logger.Error($"LifeCycleController - Failed to update MaintenanceService. Expected version {expectedMaintenanceServiceVersion} but was {foundActualMaintenanceSeviceVersion}");
                // Status MaintenanceServiceUpdateError is not a case in ExitPerStatusCode, so this
                // exit goes through the default branch with code 98, after the client is killed.
                ExitDueToErrorInMaintenanceServiceDuringSelfUpdate(UpdaterStatusCode.MaintenanceServiceUpdateError);
            }
            _logger.Info("LifeCycleController - WaitForMaintenanceServiceAndContinueUpdate: " +
                            "maintenance service is running, continue with update");
            // Reached when the versions match; hands control back to the update flow, for example
            // UpdateController.ContinueAfterMaintenanceServiceUpdate.
            ContinueAfterMaintenanceServiceUpdateAction();
        }

        public void ExitDueToUpdaterIsAlreadyRunning()
        {
            _logger.Error("LifeCycleController - ExitDueToUpdaterIsAlreadyRunning: exit updater");
            ExitUpdater(10);
        }

        public void ExitDueToValidationError()
        {
            // The null check lets this run even when config loading failed before the update
            // payload was set; in that case the client is left running.
            if (_configService.UpdateConfigPayload != null && _configService.UpdateConfigPayload.Mandatory)
            {
                _logger.Error("LifeCycleController - ExitDueToValidationError: update is mandatory -> kill client");
                _errorMessages.DisplayMandatoryUpdateFailureMessage();
                _clientService.KillClient();
            }
            _logger.Error("LifeCycleController - ExitDueToValidationError: exit updater");
            ExitUpdater(2);
        }

        public void ExitDueToNoUpdate()
        {
            _logger.Info("LifeCycleController - ExitDueToNoUpdate: exit updater");
            ExitUpdater(0);
        }

        public void ExitDueToUserRejectionOfMandatoryUpdate()
        {
            _logger.Info("LifeCycleController - ExitDueToUserRejectionOfMandatoryUpdate: exit updater");
            ExitUpdater(3);
        }

        public void ExitDueToUserRejectionOfUpdate()
        {
            _logger.Info("LifeCycleController - ExitDueToUserRejectionOfUpdate: exit updater");
            ExitUpdater(0);
        }

        public void ExitDueToDownloadError()
        {
            _logger.Info("LifeCycleController - ExitDueToDownloadError: exit updater");
            ExitUpdater(4);
        }

        /// <summary>
        /// The exception argument is not used; every fatal error exits with code 99.
        /// </summary>
        public void ExitDueToFatalError(Exception x)
        {
            _logger.Info("LifeCycleController - ExitDueToFatalError: exit updater");
            ExitUpdater(99);
        }

        public void ExitWithSuccess()
        {
            _logger.Info("LifeCycleController - ExitWithSuccess: exit updater");
            ExitUpdater(0);
        }

        public void ExitDueToErrorInMaintenanceService(UpdaterStatusCode statusCode)
        {
            // A download error of the update config never kills the client. For any other status:
            // a mandatory update always kills it, and an optional one kills it only for SetupError
            // or SetupTimeout. Example: InvalidHash on an optional update leaves the client
            // running and exits with 12.
            if (statusCode != UpdaterStatusCode.UpdateConfigDownloadError)
            {
                if (_configService.UpdateConfigPayload.Mandatory)
                {
                    _logger.Error("LifeCycleController - ExitDueToErrorInMaintenanceService: update is mandatory -> kill client");
                    _errorMessages.DisplayMandatoryUpdateFailureMessage();
                    _clientService.KillClient();
                }
                else
                {
                    if (statusCode == UpdaterStatusCode.SetupError || statusCode == UpdaterStatusCode.SetupTimeout)
                    {
                        _logger.Error("LifeCycleController - ExitDueToErrorInMaintenanceService: setup.exe was not executed successfully -> kill client");
                        _errorMessages.DisplayMandatoryUpdateFailureMessage();
                        _clientService.KillClient();
                    }
                }
            }

            ExitPerStatusCode(statusCode);
        }

        public void ExitDueToErrorInMaintenanceServiceDuringSelfUpdate(UpdaterStatusCode statusCode)
        {
            // Unlike the normal update path, every status except UpdateConfigDownloadError kills
            // the client here, whether or not the update is mandatory.
            if (statusCode != UpdaterStatusCode.UpdateConfigDownloadError)
            {
                _logger.Error("LifeCycleController - ExitDueToErrorInMaintenanceServiceDuringSelfUpdate: self update update is mandatory -> kill client");
                _errorMessages.DisplayMandatoryUpdateFailureMessage();
                _clientService.KillClient();
            }

           ExitPerStatusCode(statusCode);
        }

        public void ExitDueToSystemVersionNoLongerSupported()
        {
            _logger.Info("LifeCycleController - ExitDueToSystemVersionNoLongerSupported: exit updater");
            ExitUpdater(9);
        }

        private void ExitPerStatusCode(UpdaterStatusCode statusCode)
        {
            _logger.Info($"LifeCycleController - ExitPerStatusCode: status code is {statusCode}, exit updater");

            // Maps maintenance service statuses to exit codes 12 to 17. Any other status,
            // including Success or MaintenanceServiceUpdateError, falls through to 98.
            switch (statusCode)
            {
                case UpdaterStatusCode.InvalidHash:
                    ExitUpdater(12);
                    break;
                case UpdaterStatusCode.InvalidSignature:
                    ExitUpdater(13);
                    break;
                case UpdaterStatusCode.InvalidUpdateConfig:
                    ExitUpdater(14);
                    break;
                case UpdaterStatusCode.SetupError:
                    ExitUpdater(15);
                    break;
                case UpdaterStatusCode.SetupTimeout:
                    ExitUpdater(16);
                    break;
                case UpdaterStatusCode.UpdateConfigDownloadError:
                    ExitUpdater(17);
                    break;
                default:
                    ExitUpdater(98);
                    break;
            }
        }
    }
}

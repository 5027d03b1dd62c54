/*
 * Runs a downloaded setup with an automatic-update argument and waits up to ten minutes for it. It
 * then maps the exit code to an updater status code and deletes the setup file.
 */
using System.Diagnostics;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Services;

namespace Updater.Core.MaintenanceService.Services
{
    public class SetupExecuter : ISetupExecuter
    {
        private readonly IFile _file;
        private readonly ILogger _logger;
        private readonly IProcessFactory _processFactory;
        /// <summary>
        /// 10 * 60000 ms = 600000 ms; the log line divides by 60000 to print 10.
        /// </summary>
        private const int SetupExeTimeout = 10 * 60000; // 10 minutes

        public SetupExecuter(IFile file, ILogger logger, IProcessFactory processFactory)
        {
            _file = file;
            _logger = logger;
            _processFactory = processFactory;
        }

        public UpdaterStatusCode ExecuteSetup(string setupPath)
        {
            _logger.Info($"SetupExecuter-ExecuteSetup: Start setup execution with setup path: \"{setupPath}\"");

            var startInfo = new ProcessStartInfo
            {
                FileName = setupPath,
                UseShellExecute = true,
                Arguments = "/v\"UPDATE_TYPE=AUTO\""
            };

            var setupProcess = _processFactory.Start(startInfo);

            _logger.Info($"SetupExecuter-ExecuteSetup: Wait at least {SetupExeTimeout / 60000} minutes for setup process to exit");

            // WaitForExit returns at the timeout even if the setup is still running; the process
            // is not ended, and the result becomes SetupTimeout.
            setupProcess.WaitForExit(SetupExeTimeout);

            var statusCode = GetUpdaterStatusCode(setupProcess);

            // ExitCode is read only when HasExited is true, because reading it on a running
            // process throws.
            _logger.Info($"SetupExecuter-ExecuteSetup: Setup execution finished with status code: \"{statusCode}\" | ExitCode: \"{(setupProcess.HasExited ? setupProcess.ExitCode.ToString() : "none")}\"");
            _logger.Info($"SetupExecuter-ExecuteSetup: Cleanup setup file: \"{setupPath}\"");
            _file.Delete(setupPath);
            _logger.Info("SetupExecuter-ExecuteSetup: Finish ExecuteSetup");

            return statusCode;
        }

        private UpdaterStatusCode GetUpdaterStatusCode(IProcess process)
        {
            if (!process.HasExited)
                return UpdaterStatusCode.SetupTimeout;

            // The exit code is cast to MsiErrorCode so that installer results can be compared by
            // name.
            MsiErrorCode returnCode = (MsiErrorCode)process.ExitCode;

            if (returnCode == 0)
                return UpdaterStatusCode.Success;

            // A reboot-required result still counts as success; only a warning is logged.
            if (returnCode == MsiErrorCode.SuccessRebootRequired)
            {
                _logger.Warn("SetupExecuter-ExecuteSetup: Setup wanted to reboot, but was suppressed");
                return UpdaterStatusCode.Success;
            }

            return UpdaterStatusCode.SetupError;
        }
    }
}

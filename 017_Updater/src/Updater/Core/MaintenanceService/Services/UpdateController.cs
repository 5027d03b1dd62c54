/*
 * Runs the application update. It downloads the setup for the current channel, checks its
 * signature and then its hash from the downloaded update config, runs it through the setup
 * executer and returns the resulting status code. After any attempt on a downloaded file, the
 * folder that holds it is deleted, and a failed delete is only logged.
 */
using System;
using Updater.App.Exceptions;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Services;
using Updater.Common.Services.ChannelUriSelector;

namespace Updater.Core.MaintenanceService.Services
{
    public class UpdateController : IUpdateController
    {
        private readonly IDownloader _downloader;
        private readonly IHasher _hasher;
        private readonly ILogger _logger;
        private readonly ISetupExecuter _setupExecuter;
        private readonly ISignatureValidator _signatureValidator;
        private readonly IChannelUrlSelector _channelUrlSelector;
        private readonly IDirectory _directory;

        public UpdateController(
            IDownloader downloader,
            IHasher hasher,
            ILogger logger,
            ISetupExecuter setupExecuter,
            ISignatureValidator signatureValidator,
            IChannelUrlSelector channelUrlSelector,
            IDirectory directory)
        {
            _downloader = downloader;
            _hasher = hasher;
            _logger = logger;
            _setupExecuter = setupExecuter;
            _signatureValidator = signatureValidator;
            _channelUrlSelector = channelUrlSelector;
            _directory = directory;
        }

        public UpdaterStatusCode ExecuteUpdate()
        {
            // A DownloadException from this call is not caught in this class and propagates to the
            // caller.
            var setupPath = _downloader.DownloadUpdate(_channelUrlSelector.GetSetupUrlForCurrentChannel());

            // No path means nothing was downloaded, so there is no folder to clean up.
            if (string.IsNullOrEmpty(setupPath))
                return UpdaterStatusCode.SetupDownloadError;

            var statusCode = ExecuteUpdate(setupPath);

            // Runs for every status that the private overload returns, including rejections, so
            // the download folder is removed in each of those cases.
            SafeDeleteTempFolder(setupPath);

            return statusCode;
        }

        /// <summary>
        /// The steps run in order: signature, then config download, then hash, then setup. Each
        /// failed check returns its own code before the setup starts.
        /// </summary>
        private UpdaterStatusCode ExecuteUpdate(string setupPath)
        {
            _logger.Info("UpdateController-ExecuteUpdate: Start setup validation");
            if (!_signatureValidator.Validate(setupPath))
            {
                _logger.Error($"UpdateController-ExecuteUpdate: Setup validation failed for \"{setupPath}\"");
                return UpdaterStatusCode.InvalidSignature;
            }

            _logger.Info("UpdateController-ExecuteUpdate: Setup validation succeeded");

            _logger.Info("UpdateController-ExecuteUpdate: Start download updateconfig");
            try
            {
                var updateConfig = _downloader.DownloadUpdateConfig();
                if (updateConfig == null)
                {
                    _logger.Error("UpdateController-ExecuteUpdate: Downloaded updateconfig is invalid");
                    return UpdaterStatusCode.InvalidUpdateConfig;
                }

                _logger.Info("UpdateController-ExecuteUpdate: Dowload updateconfig succeeded");

                _logger.Info("UpdateController-ExecuteUpdate: Start verify setup hash");
                // Uses the main update payload's hash, while the self-update controllers use their
                // own payloads.
                if (!_hasher.Verify(setupPath, updateConfig.UpdateConfigPayload.Hash))
                {
                    _logger.Error("UpdateController-ExecuteUpdate: Setup hash validation failed");
                    return UpdaterStatusCode.InvalidHash;
                }
                _logger.Info("UpdateController-ExecuteUpdate: Setup hash validation succeeded");
            }
            catch (DownloadException ex)
            {
                _logger.Error("UpdateController-ExecuteUpdate: Download updateconfig failed", ex);
                return UpdaterStatusCode.UpdateConfigDownloadError;
            }

            try
            {
                _logger.Info("UpdateController-ExecuteUpdate: Call setup execution");
                // Any exception from starting the setup, waiting on it or deleting its file
                // becomes SetupError.
                return _setupExecuter.ExecuteSetup(setupPath);
            }
            catch (Exception ex)
            {
                _logger.Error("UpdateController-ExecuteUpdate: Setup execution failed", ex);
                return UpdaterStatusCode.SetupError;
            }
        }

        /// <summary>
        /// Deletes the setup file's parent folder with all its content; for example, a setup at
        /// C:\Temp\x1\setup.exe removes C:\Temp\x1.
        /// </summary>
        private void SafeDeleteTempFolder(string setupPath)
        {
            try
            {
                _logger.Info("UpdateController-ExecuteUpdate: Remove temp folder");
                _directory.Delete(System.IO.Directory.GetParent(setupPath).FullName, true);
            }
            catch (Exception ex)
            {
                // A failed delete only logs a warning and leaves the status code unchanged.
                _logger.Warn("Failed to delete temp folder", ex);
            }
        }
    }
}

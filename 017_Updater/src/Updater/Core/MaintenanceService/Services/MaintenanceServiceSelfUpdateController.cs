/*
 * Downloads a new maintenance service executable for the current channel and checks its signature.
 * It then checks the file's hash against the downloaded update config and hands the file to the
 * batch file service to swap in. Each failure sends its own status code through the
 * maintenance-service callback and returns. On success no callback is sent, because the batch file
 * stops and restarts the service.
 */
using Updater.App.Exceptions;
using Updater.Common.Logging;
using Updater.Common.Models;
using Updater.Common.Services;
using Updater.Common.Services.ChannelUriSelector;

namespace Updater.Core.MaintenanceService.Services
{
    public class MaintenanceServiceSelfUpdateController : IMaintenanceServiceSelfUpdateController
    {
        private readonly IBatchFileService _batchFileService;
        private readonly IDownloader _downloader;
        private readonly IHasher _hasher;
        private readonly ILogger _logger;
        private readonly ISignatureValidator _signatureValidator;
        private readonly IChannelUrlSelector _channelUrlSelector;

        public MaintenanceServiceSelfUpdateController(IBatchFileService batchFileService, IDownloader downloader, IHasher hasher,
            ILogger logger, ISignatureValidator signatureValidator, IChannelUrlSelector channelUrlSelector)
        {
            _batchFileService = batchFileService;
            _downloader = downloader;
            _logger = logger;
            _hasher = hasher;
            _signatureValidator = signatureValidator;
            _channelUrlSelector = channelUrlSelector;
        }

        public void ExecuteMaintenanceServiceSelfUpdate(IUpdaterCallback callback)
        {
            _logger.Info("MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: Start self update");

            // A DownloadException thrown here is outside the try below, so it propagates to the
            // caller.
            var newMaintenanceServicePath = _downloader.DownloadUpdate(_channelUrlSelector.GetMaintenanceServiceUrlForCurrentChannel());

            // A null or empty path means the download produced no file.
            if (string.IsNullOrEmpty(newMaintenanceServicePath))
            {
                callback.MaintenanceServiceServiceUpdateCallback(UpdaterStatusCode.MaintenanceServiceDownloadError);
                return;
            }

            _logger.Info("MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: Start UpdateService.exe validation");
            // The signature is checked before the config is fetched, so an unsigned file fails
            // without any further download.
            if (!_signatureValidator.Validate(newMaintenanceServicePath))
            {
                _logger.Error($"MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: UpdateService.exe validation failed for \"{newMaintenanceServicePath}\"");
                callback.MaintenanceServiceServiceUpdateCallback(UpdaterStatusCode.InvalidSignature);
                return;
            }

            _logger.Info("MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: Start download updateconfig");

            try
            {

                // The outer handler catches only DownloadException; any other exception from the
                // config or hash steps propagates to the caller.
                UpdateConfig updateConfig = _downloader.DownloadUpdateConfig();

                if (updateConfig == null)
                {
                    _logger.Error("MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: Downloaded updateconfig is invalid");
                    callback.MaintenanceServiceServiceUpdateCallback(UpdaterStatusCode.InvalidUpdateConfig);
                    return;
                }

                _logger.Info("MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: Dowload updateconfig succeeded");

                _logger.Info("MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: Start verify UpdateService.exe hash");
                // The hash comes from the config's maintenance-service payload, not from the
                // updater or setup payloads.
                if (!_hasher.Verify(newMaintenanceServicePath, updateConfig.UpdateServiceUpdateConfigPayload.Hash))
                {
                    _logger.Error("MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: UpdateService.exe hash validation failed");
                    callback.MaintenanceServiceServiceUpdateCallback(UpdaterStatusCode.InvalidHash);
                    return;
                }

                _logger.Info("MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: UpdateService.exe hash validation succeeded");

                // The inner catch turns any failure in writing or launching the batch into
                // SetupError, so it never reaches the DownloadException handler.
                try
                {
                    _batchFileService.CreateAndExecuteBatchFile(newMaintenanceServicePath);
                }
                catch (System.Exception ex)
                {
                    _logger.Error(
                        "MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: UpdateService.exe copy failed", ex);
                    callback.MaintenanceServiceServiceUpdateCallback(UpdaterStatusCode.SetupError);
                }
            }
            catch (DownloadException ex)
            {
                _logger.Error("MaintenanceServiceSelfUpdateController-ExecuteMaintenanceServiceSelfUpdate: Download updateconfig failed", ex);
                callback.MaintenanceServiceServiceUpdateCallback(UpdaterStatusCode.UpdateConfigDownloadError);
            }


        }
    }
}

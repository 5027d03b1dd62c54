/*
 * Fetches the update configuration XML for the current channel, validates and parses it, logs its
 * payload fields and returns the model, and separately downloads setup executables into a temp
 * folder under random names. Failures surface differently: a failed config fetch throws
 * DownloadException, while an empty, invalid or unparsable config and a failed setup download each
 * return null.
 */
using System;
using System.IO;
using Updater.App.Exceptions;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Services.ChannelUriSelector;

namespace Updater.Common.Services
{
    public class Downloader : IDownloader
    {
        private readonly ILogger _logger;
        private readonly IPath _path;
        private readonly IUpdateConfigHandler _updateConfigHandler;
        private readonly IWebClient _webClient;
        private readonly IChannelUrlSelector _channelUrlSelector;
        private readonly IDirectory _directory;
        private readonly ITempFolderPathProvider _tempFolderPathProvider;

        /// <summary>
        /// All collaborators are injected into readonly fields; no per-call state is kept, so one
        /// instance can serve repeated calls.
        /// </summary>
        public Downloader(
            ILogger logger, 
            IPath path, 
            IUpdateConfigHandler updateConfigHandler, 
            IWebClient webClient, 
            IChannelUrlSelector channelUrlSelector, 
            IDirectory directory,
            ITempFolderPathProvider tempFolderPathProvider)
        {
            _logger = logger;
            _path = path;
            _updateConfigHandler = updateConfigHandler;
            _webClient = webClient;
            _channelUrlSelector = channelUrlSelector;
            _directory = directory;
            _tempFolderPathProvider = tempFolderPathProvider;
        }

        public Models.UpdateConfig DownloadUpdateConfig()
        {
            // Any network failure leaves here as a DownloadException, so callers must handle both
            // that and a null result.
            var updateConfigXmlString = Download();

            _logger.Info("Downloader-DownloadUpdateConfig: Update config loaded");
            // The full XML body goes to the log at Info level.
            _logger.Info("Downloader-DownloadUpdateConfig: xml {0}", updateConfigXmlString);

            // Null and empty downloads are both treated as no config.
            if (string.IsNullOrEmpty(updateConfigXmlString))
            {
                _logger.Error("Downloader-DownloadUpdateConfig: Update config is null.");
                return null;
            }

            // Validation runs before parsing; a config that fails it is never parsed.
            var isValid = _updateConfigHandler.ValidateXmlUpdateConfig(updateConfigXmlString);
            if (!isValid)
            {
                _logger.Error("Downloader-DownloadUpdateConfig: Update config is invalid");
                return null;
            }

            try
            {
                _logger.Info("Downloader-DownloadUpdateConfig: Parsing update config");
                var updateConfig = _updateConfigHandler.ParseConfigFromXmlString(updateConfigXmlString);

                // If parsing returned null, these reads throw and the catch below turns that into
                // a logged parse failure and null.
                _logger.Info("Downloader-DownloadUpdateConfig: Update config: MinimumSystemVersion {0}", updateConfig.MinimumSystemVersion);
                _logger.Info("Downloader-DownloadUpdateConfig: Update config: MinimumSystemVersionRequired {0}", updateConfig.MinimumSystemVersionRequired);

                // Each payload section is optional; only present ones are logged.
                if (updateConfig.UpdateConfigPayload != null)
                {
                    _logger.Info("Downloader-DownloadUpdateConfig: Update config: HasUpdatePrenotification {0}", updateConfig.UpdateConfigPayload.HasUpdatePrenotification);
                    _logger.Info("Downloader-DownloadUpdateConfig: Update config: Hash {0}", updateConfig.UpdateConfigPayload.Hash);
                    _logger.Info("Downloader-DownloadUpdateConfig: Update config: Mandatory {0}", updateConfig.UpdateConfigPayload.Mandatory);
                    _logger.Info("Downloader-DownloadUpdateConfig: Update config: Version {0}", updateConfig.UpdateConfigPayload.Version);
                }

                if (updateConfig.UpdaterUpdateConfigPayload != null)
                {
                    _logger.Info("Downloader-DownloadUpdateConfig: Updater Update config: Hash {0}", updateConfig.UpdaterUpdateConfigPayload.Hash);
                    _logger.Info("Downloader-DownloadUpdateConfig: Updater Update config: Version {0}", updateConfig.UpdaterUpdateConfigPayload.Version);
                }

                if (updateConfig.UpdateServiceUpdateConfigPayload != null)
                {
                    _logger.Info("Downloader-DownloadUpdateConfig: UpdateService Update config: Hash {0}", updateConfig.UpdateServiceUpdateConfigPayload.Hash);
                    _logger.Info("Downloader-DownloadUpdateConfig: UpdateService Update config: Version {0}", updateConfig.UpdateServiceUpdateConfigPayload.Version);
                }

                return updateConfig;
            }
            catch (Exception ex)
            {
                _logger.Error("Downloader-DownloadUpdateConfig: Failed to parse update config", ex);
                return null;
            }
        }

        private string Download()
        {
            // Chosen outside the try, so a failure here is not wrapped in DownloadException.
            var updateConfigUrl = _channelUrlSelector.GetUpdateConfigUrlForCurrentChannel();
            _logger.Info("Downloader-DownloadUpdateConfig: Downloading config from {0}", updateConfigUrl);
            try
            {
                // Returns the response body as a string; exceptions from the client are logged and
                // wrapped below.
                return _webClient.DownloadString(updateConfigUrl);
            }
            catch (Exception ex)
            {
                _logger.Error("Downloader-DownloadUpdateConfig: Failed to load update config from {0}", updateConfigUrl, ex);
                // The original exception is kept as the inner exception.
                throw new DownloadException($"Downloader-DownloadUpdateConfig: Failed to load update config from {updateConfigUrl}", ex);
            }
        }

        public string DownloadUpdate(string downloadAddress)
        {
            var tempFolderPath = _tempFolderPathProvider.GetTempFolderPath();
            // Keeps only the part of the random name before its first dot and adds .exe; for
            // example 'abc.def' becomes 'abc.exe'.
            var fileName = $"{_path.GetRandomFileName().Split('.')[0]}.exe";
            
            // The folder must exist before DownloadFile writes into it.
            EnsureTempFolder(tempFolderPath);

            var filePath = Path.Combine(tempFolderPath, fileName);

            _logger.Info("Downloader-DownloadUpdate: Downloading setup from {0} to {1}", downloadAddress, filePath);
            try
            {
                _webClient.DownloadFile(downloadAddress, filePath);
                _logger.Info("Downloader-DownloadUpdate: Setup file loaded from {0} and saved to {1}", downloadAddress, filePath);
                // The returned full path is where the setup now lies.
                return filePath;
            }
            catch (Exception ex)
            {
                _logger.Error("Downloader-DownloadUpdate: Failed to load setup from {0} to {1}...", downloadAddress, filePath, ex);
                // Unlike the config fetch, a failed setup download returns null instead of
                // throwing.
                return null;
            }
        }

        private void EnsureTempFolder(string tempFolderPath)
        {
            _directory.CreateDirectory(tempFolderPath);
        }
    }
}

/*
 * Fetches the update configuration and the installer through the web client. DownloadUpdateConfig
 * downloads XML from the URL chosen for the current channel and has the config handler verify its
 * signature. It then deserializes the XML and logs the payload fields. Failed checks or failed
 * parsing give null, while a failed download surfaces as DownloadException. DownloadUpdate saves
 * the installer under a random .exe name inside the temp folder and returns the saved path, or
 * null on failure.
 */
using System;
using System.IO;
using Updater.App.Exceptions;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Models;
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

        public UpdateConfig DownloadUpdateConfig()
        {
            // Download either returns the body or throws DownloadException, which is not caught
            // here and so reaches the caller.
            string xmlUpdateConfig = Download();
            _logger.Info("Downloader-DownloadUpdateConfig: Update config loaded");
            _logger.Info("Downloader-DownloadUpdateConfig: xml {0}", xmlUpdateConfig);

            // An empty body is treated like a missing one, so the signature check is never given
            // empty input.
            if (string.IsNullOrEmpty(xmlUpdateConfig))
            {
                _logger.Error("Downloader-DownloadUpdateConfig: Update config is null.");
                return null;
            }

            // Signature verification runs before deserialization, so a document whose signature
            // fails is never parsed. Exceptions thrown by the verifier are not caught here.
            if (!_updateConfigHandler.ValidateXmlUpdateConfig(xmlUpdateConfig))
            {
                _logger.Error("Downloader-DownloadUpdateConfig: Update config is invalid");
                return null;
            }

            // Any deserialization or logging error inside this block is logged and turned into
            // null, so callers only need a null check for a bad config.
            try
            {
                _logger.Info("Downloader-DownloadUpdateConfig: Parsing update config");
                UpdateConfig updateConfig = _updateConfigHandler.ParseConfigFromXmlString(xmlUpdateConfig);
                _logger.Info("Downloader-DownloadUpdateConfig: Update config: MinimumSystemVersion {0}", updateConfig.MinimumSystemVersion);
                _logger.Info("Downloader-DownloadUpdateConfig: Update config: MinimumSystemVersionRequired {0}", updateConfig.MinimumSystemVersionRequired);
                // Each payload section is optional in the parsed config and is logged only when
                // present.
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
            catch (Exception exception)
            {
                _logger.Error("Downloader-DownloadUpdateConfig: Failed to parse update config", exception);
                return null;
            }
        }

        private string Download()
        {
            string requestUri = _channelUrlSelector.GetUpdateConfigUrlForCurrentChannel();
            _logger.Info("Downloader-DownloadUpdateConfig: Downloading config from {0}", requestUri);

            try
            {
                var response = _webClient.DownloadString(requestUri);
                return response;
            }
            catch (Exception exception)
            {
                // The URI and the exception are passed as format arguments, and the original
                // exception becomes the inner exception of the one thrown.
                _logger.Error("Downloader-DownloadUpdateConfig: Failed to load update config from {0}", requestUri,
                    exception);
                throw new DownloadException(
                    "Downloader-DownloadUpdateConfig: Failed to load update config from " + requestUri,
                    exception);
            }
        }

        public string DownloadUpdate(string downloadAddress)
        {
            // The provider derives the temp folder from the running process's module location.
            string tempFolderPath = _tempFolderPathProvider.GetTempFolderPath();

            // Only the part before the first dot of the random name is kept; for example,
            // abcd1234.xyz becomes abcd1234.exe.
            string downloadedFileName = $"{_path.GetRandomFileName().Split('.')[0]}.exe";

            // The target folder is created before the download, so DownloadFile has a directory to
            // write into.
            EnsureTempFolder(tempFolderPath);
            string path = Path.Combine(tempFolderPath, downloadedFileName);

            _logger.Info("Downloader-DownloadUpdate: Downloading setup from {0} to {1}", downloadAddress, path);

            try
            {
                _webClient.DownloadFile(downloadAddress, path);
                _logger.Info("Downloader-DownloadUpdate: Setup file loaded from {0} and saved to {1}", downloadAddress,
                    path);

                return path;
            }
            catch (Exception ex)
            {
                // Download failures are logged with both the address and the target path and then
                // swallowed, so the method falls through to return null instead of a path.
                _logger.Error("Downloader-DownloadUpdate: Failed to load setup from {0} to {1}...", downloadAddress, path, ex);
            }

            return null;
        }

        private void EnsureTempFolder(string tempFolderPath)
        {
            _directory.CreateDirectory(tempFolderPath);
        }
    }
}

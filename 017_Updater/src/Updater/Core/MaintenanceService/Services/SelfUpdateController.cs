/*
 * Replaces the updater executable that sits next to the running service. It downloads the new
 * updater, checks its signature and then its hash against the update config, and renames the
 * current file with an _old suffix. It then copies the new file into the current file's place and
 * returns a status code for each outcome. The rename and the copy are separate steps, so a failed
 * copy can be undone by moving the _old file back.
 */
using System;
using System.IO;
using Updater.App.Exceptions;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Models;
using Updater.Common.Services;
using Updater.Common.Services.ChannelUriSelector;

namespace Updater.Core.MaintenanceService.Services
{
    public class SelfUpdateController : ISelfUpdateController
    {
        /// <summary>
        /// Suffix passed to AddSuffix to build the backup path of the current updater.
        /// </summary>
        private const string OldUpdaterSuffix = "_old";
        private readonly IDownloader _downloader;
        private readonly IFile _file;
        private readonly IHasher _hasher;
        private readonly ILogger _logger;
        private readonly IPathUtils _pathUtils;
        private readonly ISignatureValidator _signatureValidator;
        private readonly IChannelUrlSelector _channelUrlSelector;
        private readonly IProcessFactory _processFactory;
        private readonly IUpdaterSettings _updaterSettings;

        public SelfUpdateController(
            IDownloader downloader,
            IFile file,
            IHasher hasher,
            ILogger logger,
            IPathUtils pathUtils,
            ISignatureValidator signatureValidator,
            IChannelUrlSelector channelUrlSelector,
            IProcessFactory processFactory,
            IUpdaterSettings updaterSettings)
        {
            _downloader = downloader;
            _file = file;
            _logger = logger;
            _pathUtils = pathUtils;
            _hasher = hasher;
            _signatureValidator = signatureValidator;
            _channelUrlSelector = channelUrlSelector;
            _processFactory = processFactory;
            _updaterSettings = updaterSettings;
        }

        public UpdaterStatusCode ExecuteSelfUpdate()
        {
            _logger.Info("SelfUpdateController-ExecuteSelfUpdate: Start self update");

            // A DownloadException from this call is not caught in this method and propagates to
            // the caller.
            var newUpdaterPath = _downloader.DownloadUpdate(_channelUrlSelector.GetUpdaterUrlForCurrentChannel());

            if (string.IsNullOrEmpty(newUpdaterPath))
                return UpdaterStatusCode.SelfUpdateDownloadError;

            _logger.Info("SelfUpdateController-ExecuteSelfUpdate: Start updater.exe validation");
            // The signature is checked first, so the config is downloaded only for a signed file.
            if (!_signatureValidator.Validate(newUpdaterPath))
            {
                _logger.Error($"SelfUpdateController-ExecuteSelfUpdate: Updater.exe validation failed for \"{newUpdaterPath}\"");
                return UpdaterStatusCode.InvalidSignature;
            }

            UpdateConfig updateConfig;
            _logger.Info("SelfUpdateController-ExecuteSelfUpdate: Start download updateconfig");
            try
            {
                // Only DownloadException is mapped to UpdateConfigDownloadError; any other
                // exception from this block propagates.
                updateConfig = _downloader.DownloadUpdateConfig();
                if (updateConfig == null)
                {
                    _logger.Error("SelfUpdateController-ExecuteSelfUpdate: Downloaded updateconfig is invalid");
                    return UpdaterStatusCode.InvalidUpdateConfig;
                }

                _logger.Info("SelfUpdateController-ExecuteSelfUpdate: Dowload updateconfig succeeded");

                _logger.Info("SelfUpdateController-ExecuteSelfUpdate: Start verify updater.exe hash");
                // The hash is taken from the updater payload of the config.
                if (!_hasher.Verify(newUpdaterPath, updateConfig.UpdaterUpdateConfigPayload.Hash))
                {
                    _logger.Error("SelfUpdateController-ExecuteSelfUpdate: Updater.exe hash validation failed");
                    return UpdaterStatusCode.InvalidHash;
                }
                _logger.Info("SelfUpdateController-ExecuteSelfUpdate: Updater.exe hash validation succeeded");
            }
            catch (DownloadException ex)
            {
                _logger.Error("SelfUpdateController-ExecuteSelfUpdate: Download updateconfig failed", ex);
                return UpdaterStatusCode.UpdateConfigDownloadError;
            }


            // The path is computed once and used both as the source of the backup and as the
            // target of the copy.
            var currentUpdaterPath = GetCurrentUpdaterPath();
            try
            {
                var oldUpdaterPath = _pathUtils.AddSuffix(currentUpdaterPath, OldUpdaterSuffix);
                // A backup left over from an earlier run is deleted first, so the move has a free
                // destination.
                if (_file.Exists(oldUpdaterPath))
                {
                    _logger.Info($"SelfUpdateController-ExecuteSelfUpdate: Delete '{oldUpdaterPath}'");
                    _file.Delete(oldUpdaterPath);
                }

                _logger.Info($"SelfUpdateController-ExecuteSelfUpdate: Start move updater.exe from '{currentUpdaterPath}' to '{oldUpdaterPath}'");
                // Moving the file frees the current path and keeps the old file for a restore; a
                // failure here returns SetupError before anything is copied.
                _file.Move(currentUpdaterPath, oldUpdaterPath);
            }
            catch (Exception ex)
            {
                _logger.Error("SelfUpdateController-ExecuteSelfUpdate: Updater.exe move failed", ex);
                return UpdaterStatusCode.SetupError;
            }

            try
            {
                _logger.Info($"SelfUpdateController-ExecuteSelfUpdate: Start copy updater.exe from '{newUpdaterPath}' to '{currentUpdaterPath}'");
                // If this copy fails, the current updater is moved back from its _old name.
                _file.Copy(newUpdaterPath, currentUpdaterPath, true);
                _logger.Info("SelfUpdateController-ExecuteSelfUpdate: Updater.exe copy succeeded");
            }
            catch (Exception ex)
            {
                _logger.Error("SelfUpdateController-ExecuteSelfUpdate: Updater.exe copy failed", ex);
                try
                {
                    // Computed again because the earlier variable was scoped to the previous try
                    // block.
                    var oldUpdaterPath = _pathUtils.AddSuffix(currentUpdaterPath, OldUpdaterSuffix);
                    // A partial copy is removed so that the backup can be moved back to the
                    // original name.
                    if (_file.Exists(currentUpdaterPath))
                        _file.Delete(currentUpdaterPath);
                    _file.Move(oldUpdaterPath, currentUpdaterPath);
                }
                catch (Exception restoreEx)
                {
                    // A failed restore is only logged, and SetupError is returned either way.
                    _logger.Error("SelfUpdateController-ExecuteSelfUpdate: Restore of previous updater.exe failed", restoreEx);
                }
                return UpdaterStatusCode.SetupError;
            }

            // Reached only when the copy succeeded; the _old file is kept until the next
            // self-update deletes it.
            return UpdaterStatusCode.Success;
        }

        /// <summary>
        /// Joins the folder of the running process's main module with the configured file name. For
        /// example, C:\App\Service.exe with a setting of Updater.exe gives C:\App\Updater.exe.
        /// </summary>
        private string GetCurrentUpdaterPath()
        {
            return Path.Combine((Directory.GetParent(_processFactory.GetCurrentProcess().MainModuleFileName()).FullName), _updaterSettings.UpdaterExecutableFileName);
        }
    }
}

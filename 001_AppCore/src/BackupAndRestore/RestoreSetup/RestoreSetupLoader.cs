/*
 * Fetches the restorable content of a backup category by category, for the setup initializer.
 * Files come from the model downloader, and images, videos and audios come from the setup helper
 * by media type. Calendars and contacts come from dedicated helper calls. Every getter turns a
 * failure into an empty result. Cancellation is swallowed silently, while any other exception is
 * logged with a category-specific message and the UI is asked to show an error window.
 */
using Hub.Common.MessageData.MessageBox;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.Downloading;
using App.Core.HubCommunication;
using Common.Exceptions;
using Common.Logging;

namespace App.Core.BackupAndRestore.RestoreSetup;

    public class RestoreSetupLoader : IRestoreSetupLoader
    {
        /// <summary>
        /// Public static messages, one per category, each passed to the logger as the error text of
        /// its getter.
        /// </summary>
        public static readonly string GetFilesErrorMessage = "An unexpected error occured while downloading files.json.";
        public static readonly string GetImagesErrorMessage = "An unexpected error occured while downloading images.json.";
        public static readonly string GetVideosErrorMessage = "An unexpected error occured while downloading videos.json.";
        public static readonly string GetAudiosErrorMessage = "An unexpected error occured while downloading audios.json.";
        public static readonly string GetCalendarsErrorMessage = "An unexpected error occured while downloading calendars.json.";
        public static readonly string GetContactsErrorMessage = "An unexpected error occured while downloading contacts.json.";

        private readonly IRestoreSetupHelper _restoreSetupHelper;
        private readonly IModelDownloader _modelDownloader;
        private readonly ILogger _logger;
        private readonly IBackupAndRestoreResourcesProvider _backupAndRestoreResourcesProvider;
        private readonly IAppToUiCommunicator _communicator;

        public RestoreSetupLoader(IRestoreSetupHelper restoreSetupHelper,
            IModelDownloader modelDownloader, ILogger logger, IBackupAndRestoreResourcesProvider backupAndRestoreResourcesProvider, IAppToUiCommunicator communicator)
        {
            _restoreSetupHelper = restoreSetupHelper;
            _modelDownloader = modelDownloader;
            _logger = logger;
            _backupAndRestoreResourcesProvider = backupAndRestoreResourcesProvider;
            _communicator = communicator;
        }


        /// <summary>
        /// On any failure this returns a new empty Files, so the exception goes no further and the
        /// caller still gets an object to assign.
        /// </summary>
        public async Task<Files> GetFiles(Backup backup, CancellationToken ct)
        {
            // OperationCanceledException, including TaskCanceledException which derives from it,
            // is caught first and falls through to the empty result with no log entry and no error
            // window; any other exception is logged and reported.
            try
            {
                return await _modelDownloader.DownloadFilesByBackupId(ct, backup.Id);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // Logging comes before the window request, so the error is recorded even if
                // notifying the UI throws.
                _logger.Error(GetFilesErrorMessage, e);
                ShowWarningMessageBox();
            }

            return new Files();
        }

        /// <summary>
        /// Images, videos and audios use one helper call that differs only in the MediaType passed;
        /// each returns a new empty list on failure.
        /// </summary>
        public async Task<IList<RestoreItem>> GetImages(Backup backup, CancellationToken ct)
        {
            try
            {
                return await _restoreSetupHelper.GetMediaItems(backup, MediaType.Image, ct);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                _logger.Error(GetImagesErrorMessage, e);
                ShowWarningMessageBox();
            }

            return new List<RestoreItem>();
        }

        public async Task<IList<RestoreItem>> GetVideos(Backup backup, CancellationToken ct)
        {
            try
            {
                return await _restoreSetupHelper.GetMediaItems(backup, MediaType.Video, ct);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                _logger.Error(GetVideosErrorMessage, e);
                ShowWarningMessageBox();
            }

            return new List<RestoreItem>();
        }

        public async Task<IList<RestoreItem>> GetAudios(Backup backup, CancellationToken ct)
        {
            try
            {
                return await _restoreSetupHelper.GetMediaItems(backup, MediaType.Audio, ct);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                _logger.Error(GetAudiosErrorMessage, e);
                ShowWarningMessageBox();
            }

            return new List<RestoreItem>();
        }

        /// <summary>
        /// Calendars and contacts use their own helper methods, with the same failure handling as
        /// the media getters.
        /// </summary>
        public async Task<IList<RestoreItem>> GetCalendars(Backup backup, CancellationToken ct)
        {
            try
            {
                return await _restoreSetupHelper.GetCalendars(backup, ct);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                _logger.Error(GetCalendarsErrorMessage, e);
                ShowWarningMessageBox();
            }
            
            return new List<RestoreItem>();
        }

        public async Task<IList<RestoreItem>> GetContacts(Backup backup, CancellationToken ct)
        {
            try
            {
                return await _restoreSetupHelper.GetContacts(backup, ct);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                _logger.Error(GetContactsErrorMessage, e);
                ShowWarningMessageBox();
            }

            return new List<RestoreItem>();
        }

        /// <summary>
        /// Sends the same DialogReason.GetDataFailed for every category, so the window does not say
        /// which download failed, though the log message does. When several categories fail, one
        /// window is requested per failure.
        /// </summary>
        private void ShowWarningMessageBox()
        {
            _communicator.SendShowErrorWindow(DialogReason.GetDataFailed);
        }
    }

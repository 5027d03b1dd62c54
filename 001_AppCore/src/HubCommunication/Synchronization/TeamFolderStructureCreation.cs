/*
 * Runs a team folder sync state change with the downloads folder unlocked and reports the outcome
 * as team folder sync data.
 */
using App.Core.Services;
using Common.Logging;
using Hub.Common.MessageData;
using System;
using System.Threading.Tasks;
using Core.Sync;

namespace App.Core.HubCommunication.Synchronization
{
    public class TeamFolderStructureCreation : ITeamFolderStructureCreation
    {
        private readonly IDownloadsFolderService _downloadsFolderService;
        private readonly ILogger _logger;
        private readonly ISyncFolder _syncFolder;

        public TeamFolderStructureCreation(
            IDownloadsFolderService downloadsFolderService,
            ILogger logger,
            ISyncFolder syncFolder)
        {
            _downloadsFolderService = downloadsFolderService;
            _logger = logger;
            _syncFolder = syncFolder;
        }

        public async Task<TeamFolderSyncData> ChangeTeamFolderSyncState(bool isActive, Func<Task> changeFunc)
        {
            try
            {
                // Unlocking sits inside the try, so the finally block relocks the folder even when
                // unlocking or the change itself throws.
                _downloadsFolderService.UnlockDownloadsFolder(_syncFolder);
                await changeFunc();
            }
            catch (TeamFolderSyncStateChangeException ex)
            {
                _logger.Error("Change Teamfolder failed: ", ex);
                return new TeamFolderSyncData
                {
                    IsActive = !isActive,
                    HasError = true,
                    Error = ex.Reason,
                    AlreadyExecuting = false
                };
            }
            finally
            {
                _downloadsFolderService.LockDownloadsFolder(_syncFolder);
            }

            // Success reports the requested state with no error.
            return new TeamFolderSyncData
            {
                IsActive = isActive,
                HasError = false,
                AlreadyExecuting = false
            };
        }
    }
}

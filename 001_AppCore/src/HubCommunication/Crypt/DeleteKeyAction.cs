/*
 * Deletes the user's key and then every local container, with sync paused and progress reported to
 * the UI. Execute keeps the channel for progress messages and catches every exception, so the
 * response is always sent. DeleteKey lists the local containers first, then deletes the key,
 * cleans the crypt-entry sync database, and deletes the listed containers. The containers that
 * could not be deleted are sent back.
 */
using App.Core.Crypt;
using App.Core.Crypt.UserKeyController;
using App.Core.IPC;
using App.Core.Services;
using App.Core.Services.ContainerDeletionService;
using Common.Logging;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Core.Models;

namespace App.Core.HubCommunication.Crypt;

public class DeleteKeyAction : IHubAction
{
    private readonly IUserKeyController _userKeyController;
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly ICryptEntrySyncDbCleaner _cryptEntrySyncDbCleaner;
    private readonly ILogger _logger;
    private readonly IContainerDeletionService _containerDeletionService;
    /// <summary>
    /// This is set on each Execute so that OnProgressChanged can send on the current request's
    /// channel.
    /// </summary>
    private HubActionChannel _channel;

    public DeleteKeyAction(IUserKeyController userKeyController, 
        IAppToSyncCommunicator appToSyncCommunicator, 
        ICryptEntrySyncDbCleaner cryptEntrySyncDbCleaner, 
        ILogger logger, 
        IContainerDeletionService containerDeletionService)
    {
        _userKeyController = userKeyController;
        _appToSyncCommunicator = appToSyncCommunicator;
        _cryptEntrySyncDbCleaner = cryptEntrySyncDbCleaner;
        _logger = logger;
        _containerDeletionService = containerDeletionService;
    }

    public async Task Execute(HubActionChannel channel)
    {
        _channel = channel;
        var response = new DeleteKeyResponse();
        _logger.Info($"DeleteKeyAction called.");
        try
        {
            if (_appToSyncCommunicator.IsConnectionEstablished)
            {
                DeleteKey(response);
            }
            else
            {
                _logger.Warn("Action DeleteKeyAction called with Closed A2SCommunicator. This should not happen.");
            }
        }
        catch (Exception e)
        {
            _logger.Error(e.Message, e);
            response.Errors.Add(e.Message);
        }

        await channel.Send(App2Ui.DeleteKeyResponse, response);
    }

    private void DeleteKey(DeleteKeyResponse response)
    {
        // A false result from DisableSync stops everything before the key is touched.
        var syncAgentRunning = _appToSyncCommunicator.DisableSync();
        if (!syncAgentRunning)
        {
            response.Errors.Add(nameof(ErrorType.SyncCouldNotBeDisabled));
            return;
        }
        _logger.Info("Try to get all local container, with request on sync");
        // The container list is taken before the key is deleted and the sync database is cleaned.
        // Deletion then works from this list rather than from anything read later.
        var localContainers = _containerDeletionService.GetAllLocalContainers();
        _logger.Info("Got all local container");
        _userKeyController.DeleteUserKey();
        // The flag is set as soon as DeleteUserKey returns. If Clean or container deletion throws
        // afterwards, the response carries both this true flag and the error message.
        response.KeyDeletedSuccessful = true;
        _cryptEntrySyncDbCleaner.Clean();
        
        response.DeletionFailedEntries = DeleteContainers(localContainers);

        // Sync is re-enabled only when no container was left undeleted.
        if (!response.DeletionFailedEntries.Any())
        {
            _appToSyncCommunicator.EnableSync();
        }
    }

    private List<string> DeleteContainers(List<ContainerDeletionInfo> allContainers)
    {
        var containerDeleter = new ContainerDeleter(_containerDeletionService);
        return containerDeleter.Delete(allContainers, OnProgressChanged);
    }

    private async void OnProgressChanged(int completion)
    {
        var progressResponse = new DeleteKeyProgressReport { Completion = completion };
        await _channel.Send(App2Ui.DeleteKeyProgress, progressResponse);
    }
}

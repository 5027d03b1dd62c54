/*
 * Deletes the crypt containers whose folder paths the UI sends, and streams progress back. Execute
 * keeps the channel for the progress callback. It also wraps the work so the response is always
 * sent. DeleteCryptEntries disables sync, converts the paths to container infos, and hands them to
 * a ContainerDeleter. The paths that could not be deleted come back in the response.
 */
using App.Core.IPC;
using App.Core.Services;
using Common.Logging;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Core.Services.ContainerDeletionService;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.Crypt;

public class DeleteCryptEntriesAction : IHubAction
{
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly ILogger _logger;
    private readonly IContainerDeletionService _containerDeletionService;
    private readonly IContainerDeletionInfoConversionService _containerDeletionInfoConversionService;
    private HubActionChannel _channel;

    public DeleteCryptEntriesAction(IAppToSyncCommunicator appToSyncCommunicator, 
        ILogger logger, 
        IContainerDeletionService containerDeletionService, 
        IContainerDeletionInfoConversionService containerDeletionInfoConversionService)
    {
        _appToSyncCommunicator = appToSyncCommunicator;
        _logger = logger;
        _containerDeletionService = containerDeletionService;
        _containerDeletionInfoConversionService = containerDeletionInfoConversionService;
    }

    public async Task Execute(HubActionChannel channel)
    {
        _channel = channel;
        var deleteCryptEntriesData = _channel.GetMessageData<DeleteCryptEntriesData>();
        var resp = new DeleteCryptEntriesResponse();
        // Any exception becomes a logged error plus its message in the response. Because the send
        // sits in the finally block, the UI gets an answer in every case.
        try
        {
            if (_appToSyncCommunicator.IsConnectionEstablished)
            {
                DeleteCryptEntries(deleteCryptEntriesData, resp);
            }
            else
            {
                _logger.Warn("Action DeleteCryptEntriesAction called with Closed A2SCommunicator. This should not happen.");
            }
        }
        catch (System.Exception e)
        {
            _logger.Error(e.Message, e);
            resp.Errors.Add(e.Message);
        }
        finally
        {
            await channel.Send(App2Ui.DeleteCryptEntriesResponse, resp);
        }
    }

    private void DeleteCryptEntries(DeleteCryptEntriesData deleteCryptEntriesData, DeleteCryptEntriesResponse response)
    {
        var syncAgentRunning = _appToSyncCommunicator.DisableSync();
        // The result of DisableSync is checked. False means no deletion is attempted, and sync is
        // left as it was.
        if (!syncAgentRunning)
        {
            response.Errors.Add(nameof(ErrorType.SyncCouldNotBeDisabled));
            return;
        }
        // The request's DeletionFailedEntries list is the input. The list returned by the deleter
        // replaces it in the response.
        response.DeletionFailedEntries =  DeleteContainers(deleteCryptEntriesData.DeletionFailedEntries);

        // Sync comes back on only when every container was deleted. If even one entry is left,
        // sync stays disabled.
        if (!response.DeletionFailedEntries.Any())
        {
            _appToSyncCommunicator.EnableSync();
        }
    }

    private List<string> DeleteContainers(List<string> deletionFailedEntries)
    {
        var containerInfos = _containerDeletionInfoConversionService.ConvertFromFolderPath(deletionFailedEntries);
        var containerDeleter = new ContainerDeleter(_containerDeletionService);
        return containerDeleter.Delete(containerInfos, OnProgressChanged);
    }

    /// <summary>
    /// This is passed to ContainerDeleter as the progress callback. Each completion value is sent
    /// to the UI without being awaited by the deleter.
    /// </summary>
    private async void OnProgressChanged(int completion)
    {
        var progressResponse = new DeleteCryptEntriesProgressResponse { Completion = completion };
        await _channel.Send(App2Ui.DeleteCryptEntriesProgress, progressResponse);
    }
}

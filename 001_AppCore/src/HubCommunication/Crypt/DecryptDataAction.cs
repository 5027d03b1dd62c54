/*
 * Decrypts the local container by exporting it to a folder the UI names, with sync paused while
 * the export runs. Execute keeps the channel so progress events can be sent on it. DecryptData
 * registers a progress reporter, disables sync, exports, and then re-enables sync. Errors are
 * collected in the response. The response is sent after all of this, whether or not sync was
 * connected.
 */
using System;
using System.Threading.Tasks;
using App.Core.Crypt;
using App.Core.IPC;
using App.Core.Services;
using Common.Logging;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;
using App.Core.HubCommunication.SignalRBoilerplate;
using Core.Services;
using Common.Adapter;

namespace App.Core.HubCommunication.Crypt;

public class DecryptDataAction : IHubAction
{
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly ILocalCryptEntryExporter _localCryptEntryExporter;
    private readonly IAppSafetyNameService _appSafetyNameService;
    private readonly ISafeIoService _safeIoService;
    private readonly ILogger _logger;
    private readonly IPath _path;
    /// <summary>
    /// This is set on each Execute so that OnContainerExported can reach the channel of the request
    /// in progress.
    /// </summary>
    private HubActionChannel _channel;

    public DecryptDataAction(IAppToSyncCommunicator appToSyncCommunicator, 
        ILocalCryptEntryExporter localCryptEntryExporter, 
        IAppSafetyNameService appSafetyNameService, 
        ISafeIoService safeIoService, 
        ILogger logger,
        IPath path)
    {
        _appToSyncCommunicator = appToSyncCommunicator;
        _localCryptEntryExporter = localCryptEntryExporter;
        _appSafetyNameService = appSafetyNameService;
        _safeIoService = safeIoService;
        _logger = logger;
        _path = path;
    }

    public async Task Execute(HubActionChannel channel)
    {
        _channel = channel;
        var data = channel.GetMessageData<DecryptDataRequest>();
        var response = new DecryptDataResponse();

        if (_appToSyncCommunicator.IsConnectionEstablished)
        {
            DecryptData(response, data);
        }
        else
        {
            _logger.Warn("Action DecryptDataAction called with Closed A2SCommunicator. This should not happen.");
        }

        await channel.Send(App2Ui.DecryptDataResponse, response);
    }

    private void DecryptData(DecryptDataResponse response, DecryptDataRequest data)
    {
        var progress = RegisterContainerExportProgress();

        // When disabling fails, the export is skipped and EnableSync is not called. The response
        // then carries the reason.
        var successful = DisableSync(response);

        if (!successful) return;

        StartExportWithProgress(data, progress, response);

        // Export exceptions are caught inside StartExportWithProgress, so this step runs after
        // both a successful and a failed export.
        EnableSync();
    }

    private void EnableSync()
    {
        _appToSyncCommunicator.EnableSync();
    }

    private bool DisableSync(DecryptDataResponse response)
    {
        try
        {
            var disabled = _appToSyncCommunicator.DisableSync();
            // Exceptions and a false result are both reported as failure. A false result adds the
            // SyncCouldNotBeDisabled name, while an exception adds its message.
            if (!disabled) response.Errors.Add(nameof(ErrorType.SyncCouldNotBeDisabled));
            return disabled;
        }
        catch (System.Exception e)
        {
            response.Errors.Add(e.Message);
        }
        return false;
    }

    private void StartExportWithProgress(DecryptDataRequest data, IProgress<int> progress, DecryptDataResponse response)
    {
        _localCryptEntryExporter.Progress = progress;

        try
        {
            _logger.Info($"Try to export container, with request on sync");
            var safetyDirectoryPath = _path.Combine(data.ExportPath, data.ExportFolderName);
            // An existing target folder is not reused. For example, if ExportPath\ExportFolderName
            // exists, the name service supplies another path under ExportPath.
            if (_safeIoService.DirectoryExists(safetyDirectoryPath))
            {
                safetyDirectoryPath = _appSafetyNameService.GetSafetyFolderPath(data.ExportFolderName, data.ExportPath);
            }
            _localCryptEntryExporter.ExportContainerTo(safetyDirectoryPath);
            _logger.Info($"Exported container successfully");
        }
        catch (System.Exception e)
        {
            // The progress reporter is detached only on failure. The exception message goes into
            // the response errors.
            _localCryptEntryExporter.Progress = null;
            response.Errors.Add(e.Message);
            _logger.Info($"Failed to export container", e);
        }
    }

    private Progress<int> RegisterContainerExportProgress()
    {
        // Progress<int> posts each report through the synchronization context captured here, or
        // through the thread pool if there is none. Because of this, UI updates arrive apart from
        // the export's own thread.
        var progress = new Progress<int>();
        progress.ProgressChanged += (_, completion) => OnContainerExported(completion);
        return progress;
    }

    /// <summary>
    /// This is async void because it serves as an event callback, so the export never waits for
    /// these sends.
    /// </summary>
    private async void OnContainerExported(int completion)
    {
        var progressResponse = new DecryptDataProgressReport { Completion = completion };
        await _channel.Send(App2Ui.DecryptDataProgress, progressResponse);
    }
}

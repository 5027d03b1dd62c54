/*
 * Handles a UI request to import a user key, with answers sent as ImportKeyResult messages.
 * Execute refuses the request with NoConnectionToSync when the sync connection is closed.
 * Otherwise it hands off to ImportKey and logs when that finishes. The helpers here test the
 * inputs, build success or failure results, and log failures. Errors travel as the ImportKeyError
 * enum's name text.
 */
using System.Threading.Tasks;
using App.Core.Crypt.UserKeyController;
using App.Core.IPC;
using Common.Logging;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;
using App.Core.HubCommunication.SignalRBoilerplate;
using static Hub.Common.MessageData.ImportKeyResult;

namespace App.Core.HubCommunication.Crypt;

public partial class ImportKeyAction : IHubAction
{
    private readonly IUserKeyController _userKeyController;
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly IAppToUiCommunicator _appToUiCommunicator;
    private readonly ILogger _logger;

    public ImportKeyAction(IUserKeyController userKeyController, IAppToSyncCommunicator appToSyncCommunicator, IAppToUiCommunicator appToUiCommunicator, ILogger logger)
    {
        _userKeyController = userKeyController;
        _appToSyncCommunicator = appToSyncCommunicator;
        _appToUiCommunicator = appToUiCommunicator;
        _logger = logger;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var importKeyData = channel.GetMessageData<ImportKeyRequestData>();
        // The failure answer goes out before the warning is logged, and nothing is imported.
        if (_appToSyncCommunicator.IsConnectionEstablished == false)
        {
            await SendFailedMessage(ImportKeyError.NoConnectionToSync, channel);
            _logger.Warn("Action ImportKeyAction called with Closed A2SCommunicator. This should not happen.");
            return;
        }
        await ImportKey(channel, importKeyData);
        _logger.Info("Import key finished");
    }

    /// <summary>
    /// Only null or empty fails here, so a whitespace-only password passes.
    /// </summary>
    private static bool PasswordIsInvalid(string password)
    {
        return string.IsNullOrEmpty(password);
    }

    /// <summary>
    /// Like the password test, this fails only on null or empty text.
    /// </summary>
    private static bool PathIsInvalid(string password)
    {
        return string.IsNullOrEmpty(password);
    }

    private static async Task SendSucceededMessage(HubActionChannel hubActionChannel)
    {
        var successfulImportResult = new ImportKeyResult
        {
            Success = true,
            Error = ImportKeyError.NoError.ToString()
        };
        await hubActionChannel.Send(App2Ui.ImportKeyResponse, successfulImportResult);
    }

    private async Task SendFailedMessage(ImportKeyError error, HubActionChannel hubActionChannel)
    {
        var failedImportResult = new ImportKeyResult
        {
            Success = false,
            Error = error.ToString()
        };
        await hubActionChannel.Send(App2Ui.ImportKeyResponse, failedImportResult);
        // The failure is logged after the answer has been sent.
        LogError(error);
    }

    private void LogError(ImportKeyError error)
    {
        _logger.Error($"Import key failed: {error}");
    }
}

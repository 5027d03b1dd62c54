/*
 * Reacts to a lost IPC connection by showing a failure message, then asking the UI to close, then
 * closing the app itself.
 */
using App.Core.App;
using App.Core.HubCommunication;
using App.Core.Services;
using Windows.Common.Adapter.ConnectionFailureMessage;

namespace App.Core.IPC;

public class IpcFailureHandler : IIpcFailureHandler
{
    private readonly IAppToUiCommunicator _appToUiCommunicator;
    private readonly IAppHelperService _appHelperService;
    private readonly IConnectionFailureMessage _connectionFailureMessage;
    private readonly IResourcesProvider _resourceProvider;

    public IpcFailureHandler
        (IConnectionFailureMessage connectionFailureMessage, IResourcesProvider resourceProvider, IAppToUiCommunicator appToUiCommunicator, IAppHelperService appHelperService)
    {
        _connectionFailureMessage = connectionFailureMessage;
        _resourceProvider = resourceProvider;
        _appToUiCommunicator = appToUiCommunicator;
        _appHelperService = appHelperService;
    }

    public async Task Handle()
    {
        // Caption and text come from the resources provider, so the message follows the app's
        // localized strings.
        _connectionFailureMessage.ShowMessage(_resourceProvider.IpcFailureCaption, _resourceProvider.IpcFailureText);
        // Awaited so that the close request is sent to the UI before CloseApp runs.
        await _appToUiCommunicator.SendCloseUi();
        _appHelperService.CloseApp();
    }
}

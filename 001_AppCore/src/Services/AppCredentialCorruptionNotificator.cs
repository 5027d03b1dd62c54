/*
 * Asks the UI, through the app-to-UI communicator, to show its error window with the
 * invalid-credentials reason and no extra arguments.
 */
using System;
using App.Core.HubCommunication;
using Hub.Common.MessageData.MessageBox;

namespace App.Core.Services;

public class AppCredentialCorruptionNotificator : IAppCredentialCorruptionNotificator
{
    private readonly IAppToUiCommunicator _communicator;

    public AppCredentialCorruptionNotificator(IAppToUiCommunicator communicator)
    {
        _communicator = communicator;
    }

    public void Notify()
    {
        _communicator.SendShowErrorWindow(DialogReason.InvalidCredentials, Array.Empty<string>());
    }
}

using System;
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common.MessageData;
using static Hub.Common.MessageData.ImportKeyResult;

namespace App.Core.HubCommunication.Crypt;

public partial class ImportKeyAction
{
    /// <summary>
    /// Checks the path, then the password, then imports the key file; the UI is told the outcome
    /// and, on success, gets the user info again so it sees the key.
    /// </summary>
    private async Task ImportKey(HubActionChannel channel, ImportKeyRequestData importKeyData)
    {
        if (PathIsInvalid(importKeyData.KeyFilePath))
        {
            await SendFailedMessage(ImportKeyError.PathInvalid, channel);
            return;
        }

        if (PasswordIsInvalid(importKeyData.Password))
        {
            await SendFailedMessage(ImportKeyError.PasswordEmpty, channel);
            return;
        }

        try
        {
            _userKeyController.Import(importKeyData.KeyFilePath, importKeyData.Password);
        }
        catch (global::Crypt.InvalidPasswordException)
        {
            await SendFailedMessage(ImportKeyError.PasswordInvalid, channel);
            return;
        }
        catch (Exception e)
        {
            _logger.Error("Import key failed", e);
            await SendFailedMessage(ImportKeyError.Unknown, channel);
            return;
        }

        await SendSucceededMessage(channel);
        await _appToUiCommunicator.UpdateUserInfo();
    }
}

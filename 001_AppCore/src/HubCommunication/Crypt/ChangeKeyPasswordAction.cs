/*
 * Handles a hub request to change the password of the user's crypt key. It reads the message data,
 * rejects empty passwords or a mismatched repetition, and then asks the key controller to change
 * the password at the given path. The outcome goes back on the same channel as a
 * CryptKeyPasswordChanged message. Every path through Execute sends exactly one reply, either a
 * failure with an error code or a success.
 */
using App.Core.Crypt.UserKeyController;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common.MessageData;
using static Hub.Common.HubMessageNames;
using static Hub.Common.MessageData.CryptKeyPasswordChangedResult;

namespace App.Core.HubCommunication.Crypt
{
    public class ChangeKeyPasswordAction : IHubAction
    {
        private readonly IUserKeyController _userKeyController;

        public ChangeKeyPasswordAction(IUserKeyController userKeyController)
            => _userKeyController = userKeyController;

        public async Task Execute(HubActionChannel channel)
        {
            var data = channel.GetMessageData<ChangeCryptKeyPasswordData>();

            // The empty check runs first, so empty old and new passwords report PasswordEmpty. The
            // repeat is not checked here: a non-empty new password with an empty repeat falls
            // through to the repetition check.
            if (AnyPasswordEntryIsEmpty(data.OldPassword, data.NewPassword))
            {
                await SendFailedMessage(channel, CryptKeyPasswordChangedError.PasswordEmpty);
                return;
            }

            // String != is an ordinal, case-sensitive comparison, so "abc" against "abC" reports
            // PasswordRepetitionInvalid.
            if (PasswordRepetitionIsInvalid(data.NewPassword, data.NewPasswordRepeat))
            {
                await SendFailedMessage(channel, CryptKeyPasswordChangedError.PasswordRepetitionInvalid);
                return;
            }

            var exportSucceeded =
                    await TryChangePasswordThenCloseOnSuccessAsync
                    (
                        data.OldPassword,
                        data.NewPassword,
                        data.ExportCryptKeyPath,
                        channel
                    );

            // On false the helper has already sent the failure reply, so nothing more is sent
            // here.
            if (exportSucceeded)
            {
                await SendSucceededMessage(channel);
            }
        }

        private static bool AnyPasswordEntryIsEmpty
        (
            string oldPassword,
            string newPassword
        ) => string.IsNullOrEmpty(oldPassword) || string.IsNullOrEmpty(newPassword);

        private static bool PasswordRepetitionIsInvalid
        (
            string newPassword,
            string newPasswordRepetition
        ) => newPassword != newPasswordRepetition;

        /// <summary>
        /// Returns true only when ChangePassword returns without throwing. A wrong old password
        /// maps to PasswordInvalid, and any other exception maps to Unknown. The exception details
        /// are not passed to the client.
        /// </summary>
        private async Task<bool> TryChangePasswordThenCloseOnSuccessAsync
        (
            string oldPassword,
            string newPassword,
            string targetFolderPath,
            HubActionChannel channel
        )
        {
            try
            {
                _userKeyController.ChangePassword(targetFolderPath, oldPassword, newPassword);
                return true;
            }
            catch (global::Crypt.InvalidPasswordException)
            {
                await SendFailedMessage(channel, CryptKeyPasswordChangedError.PasswordInvalid);
                return false;
            }
            catch (Exception)
            {
                await SendFailedMessage(channel, CryptKeyPasswordChangedError.Unknown);
                return false;
            }
        }

        private static async Task SendSucceededMessage(HubActionChannel channel) => await channel.Send(App2Ui.CryptKeyPasswordChanged, new CryptKeyPasswordChangedResult
        {
            Success = true,
            Error = CryptKeyPasswordChangedError.None.ToString()
        });

        /// <summary>
        /// Error carries the enum member's name as text, such as "PasswordEmpty", while the success
        /// reply sends "None".
        /// </summary>
        private static async Task SendFailedMessage(HubActionChannel channel, CryptKeyPasswordChangedError errorType) => await channel.Send(App2Ui.CryptKeyPasswordChanged, new CryptKeyPasswordChangedResult
        {
            Success = false,
            Error = errorType.ToString()
        });
    }
}

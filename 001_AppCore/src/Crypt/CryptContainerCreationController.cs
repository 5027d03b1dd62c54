/*
 * Gates a shell request to create a crypt container on the presence of a user key. With a key, the
 * request is forwarded to the UI. Without one, the UI is told to show the missing-user-key error
 * window.
 */
using App.Core.HubCommunication;
using Hub.Common.MessageData.MessageBox;
using Core.Crypt;

namespace App.Core.Crypt
{
    public class CryptContainerCreationController : ICryptContainerCreationController
    {
        private readonly IUserKeyManager _userKeyManager;
        private readonly IAppToUiCommunicator _appToUiCommunicator;

        public CryptContainerCreationController(IUserKeyManager userKeyManager, IAppToUiCommunicator appToUiCommunicator)
        {
            _userKeyManager = userKeyManager;
            _appToUiCommunicator = appToUiCommunicator;
        }

        /// <summary>
        /// folderPath and openExplorer are passed through unchanged. When no user key exists,
        /// nothing is forwarded and only the error window is requested.
        /// </summary>
        public void CreateCryptContainer(string folderPath, bool openExplorer)
        {
            if (UserKeyIsAvailable())
            {
                _appToUiCommunicator.CreateCryptContainerFromShell(folderPath, openExplorer);
            }
            else
            {
                HandleNoUserKeyAvailable();
            }
        }

        private bool UserKeyIsAvailable()
        {
            return _userKeyManager.HasUserKey;
        }

        private void HandleNoUserKeyAvailable()
        {
            _appToUiCommunicator.SendShowErrorWindow(DialogReason.CryptMissingUserKey);
        }
    }
}

/*
 * Shows the no-user-key notification only when encryption is enabled, no user key is present, and
 * at least one container exists locally. The checks short-circuit in that order, so the key
 * manager and repository are queried only while the feature is on.
 */
using App.Core.Notifications;
using Common.Crypt;
using Core.Crypt;
using Core.DB;

namespace App.Core.Crypt.MissingUserKeyNotificator
{
    public class MissingUserKeyNotificator : IMissingUserKeyNotificator
    {
        private readonly ICryptFeatureFlag _cryptFeatureFlag;
        private readonly IUserKeyManager _userKeyManager;
        private readonly ILocalSnapshotRepository _localSnapshotRepository;
        private readonly IUiNotificationService _uiNotificationService;

        public MissingUserKeyNotificator(ICryptFeatureFlag cryptFeatureFlag, IUserKeyManager userKeyManager, ILocalSnapshotRepository localSnapshotRepository, IUiNotificationService uiNotificationService)
        {
            _cryptFeatureFlag = cryptFeatureFlag;
            _userKeyManager = userKeyManager;
            _localSnapshotRepository = localSnapshotRepository;
            _uiNotificationService = uiNotificationService;
        }

        public void NotifyIfNecessary()
        {
            if (CryptFeatureIsDisabled() || HasUserKey() || HasNoContainer())
                return;

            ShowNoUserKeyInfoMessage();
        }

        private bool CryptFeatureIsDisabled()
        {
            return !_cryptFeatureFlag.IsEnabled;
        }

        private bool HasUserKey()
        {
            return _userKeyManager.HasUserKey;
        }

        private bool HasNoContainer()
        { 
            // A count of zero means there is no container, so there is nothing a user key would
            // unlock.
            return _localSnapshotRepository.GetContainerCount() == 0;
        }

        private void ShowNoUserKeyInfoMessage()
        {
            _uiNotificationService.ShowNoUserKeyUiNotification();
        }
    }
}
